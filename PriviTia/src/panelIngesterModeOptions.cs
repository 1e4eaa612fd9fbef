using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PriviTia.COM;

namespace PriviTia
{
    /// <summary>
    /// Displays the specific settings and options for the selected mode of Ingester operation.
    /// </summary>
    public partial class panelIngesterModeOptions : UserControl, INotifyPropertyChanged, IIngesterModePanel
    {
        #region Private Member Fields:

        private Ingester _ingester;
        private string _panelTitleText;
        #endregion

        /// <summary>
        /// Initializes a new instance of the panelIngesterModeOptions class.
        /// </summary>
        public panelIngesterModeOptions()
        {
            InitializeComponent();
            // The panel stays disabled until an Ingester is assigned.
            this.Enabled = false;
        }

        /// <summary>
        /// Gets or sets the Ingester object being updated by this panel.
        /// </summary>
        public Ingester Ingester
        {
            get { return _ingester; }
            set
            {
                if (value != null)
                {
                    if (_ingester != null)
                        _ingester.PropertyChanged -= ingester_PropertyChanged;
                    _ingester = value;
                    // Every child in Controls must implement IIngesterModePanel, or this cast
                    // throws InvalidCastException. Each of the four sub-panels gets the same
                    // Ingester.
                    foreach (IIngesterModePanel subPanel in this.Controls)
                    {
                        subPanel.Ingester = value;
                    }
                    if (_ingester != null)
                    {
                        InitializePanel();
                    }
                    else
                    {
                        this.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the text used for this panels title within a border box.
        /// </summary>
        public string PanelTitleText
        {
            get { return _panelTitleText; }
            set
            {
                // A null or empty title is ignored and the previous title is kept. A valid title
                // is copied to every sub-panel.
                if (!string.IsNullOrEmpty(value))
                {
                    _panelTitleText = value;
                    foreach (IIngesterModePanel subPanel in this.Controls)
                    {
                        subPanel.PanelTitleText = value;
                    }
                }
            }
        }

        #region Private Methods:

        /// <summary>
        /// This method is responsible for setup of the state of the panel on load of startup as well as
        /// setting up the event listeners.  The initialization functions in this panel must be handled
        /// in this way because this panel is being used within a modal dialog and under the circumstances
        /// the Ingester Form.Load event is not available.
        /// </summary>
        private void InitializePanel()
        {
            if (this.Ingester == null)
            {
                throw new InvalidOperationException("The Ingester Property must be set before this control can be initialized.");
            }

            this.Enabled = true;

            this.Ingester.PropertyChanged += ingester_PropertyChanged;
            // Enabled changes announced through this panel's PropertyChanged are pushed down to
            // the sub-panels.
            this.PropertyChanged -= panelIngesterModeOptions_PropertyChanged;
            this.PropertyChanged += panelIngesterModeOptions_PropertyChanged;

            // The designer leaves all four sub-panels disabled. This call shows and enables only
            // the one for the current Mode.
            SwapOptionsPanel(this.Ingester.Mode);
        }

        /// <summary>
        /// This method is responsible for setting all components of the Ingest Mode Options Panel to the proper state
        /// based upon the state of the Mode property of the Ingester object.
        /// </summary>
        private void SwapOptionsPanel(IngestFile.IngestModes mode)
        {
            switch (mode)
            {
                case IngestFile.IngestModes.Standard:
                    {
                        // All four sub-panels share location 0,0 and size 462x282, stacked on top
                        // of each other. Hiding them all first leaves exactly one visible.
                        DisableAllSubpanels();
                        standardOptionsPanel.Visible = true;
                        standardOptionsPanel.Enabled = true;
                        return;
                    }

                case IngestFile.IngestModes.ChangeExtension:
                    {
                        DisableAllSubpanels();
                        changeExtOptionsPanel.Visible = true;
                        changeExtOptionsPanel.Enabled = true;
                        return;
                    }

                case IngestFile.IngestModes.StackSwap:
                    {
                        DisableAllSubpanels();
                        stackSwapOptionsPanel.Visible = true;
                        stackSwapOptionsPanel.Enabled = true;
                        return;
                    }

                case IngestFile.IngestModes.UsingMCFields:
                    {
                        DisableAllSubpanels();
                        usingMCFieldsOptionsPanel.Visible = true;
                        usingMCFieldsOptionsPanel.Enabled = true;
                        return;
                    }

                default:
                    // A new IngestModes value needs a case here and in
                    // panelIngesterMode.SetControlState.
                    throw new NotImplementedException("IngestFile Ingest Mode not implemented: " + mode);
            }
        }

        /// <summary>
        /// This method is responsible for disabling all of the contained sub panels hosting the controls for
        /// the different ingest modes.
        /// </summary>
        private void DisableAllSubpanels()
        {
            foreach (IIngesterModePanel subPanel in this.Controls)
            {
                subPanel.Enabled = false;
                subPanel.Visible = false;
            }
        }

        #endregion

        #region Event Handlers:

        private void panelIngesterModeOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Enabled":
                    {
                        foreach (IIngesterModePanel subPanel in this.Controls)
                        {
                            // While this panel is enabled, a sub-panel is enabled only once it has
                            // an Ingester. Disabling this panel disables every sub-panel.
                            if (this.Enabled && subPanel.Ingester != null)
                            {
                                subPanel.Enabled = true;
                            }
                            else if (this.Enabled == false)
                            {
                                subPanel.Enabled = false;
                            }
                        }
                        return;
                    }
            }
        }

        private void ingester_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Mode":
                {
                    SwapOptionsPanel(this.Ingester.Mode);
                    return;
                }

            }
        }
        #endregion

        /// <summary>
        /// Sets the value of a property.  This method ensures that the new value differs, then assigns the field
        /// and raises the correct event.
        /// </summary>
        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            // When the value is equal, nothing is assigned and no event fires. CallerMemberName
            // supplies the calling property's name, so the event carries that property's name.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        #region INotifyPropertyChanged Member:
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion


        /// <summary>
        /// These explicit implementations forward to Control.Visible and Control.Enabled, so this
        /// panel can be handled as an IIngesterModePanel.
        /// </summary>
        bool IIngesterModePanel.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        bool IIngesterModePanel.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }
    }
}
