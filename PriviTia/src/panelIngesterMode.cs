using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PriviTia.COM;

namespace PriviTia
{
    /// <summary>
    /// Ingest mode selection panel.
    /// </summary>
    public partial class panelIngesterMode : UserControl
    {
        #region Private Member Fields:

        private Ingester _ingester;
        #endregion

        /// <summary>
        /// Initializes a new instance of the panelIngesterMode class.
        /// </summary>
        public panelIngesterMode()
        {
            InitializeComponent();
            // The panel stays disabled until an Ingester is assigned, because every handler reads
            // Ingester.Mode.
            this.Enabled = false;
        }

        /// <summary>
        /// Gets or sets the Ingester instance.
        /// </summary>
        public Ingester Ingester
        {
            get { return _ingester; }
            set
            {
                // A null assignment is ignored and the current Ingester is kept.
                if (value != null)
                {
                    if (_ingester != null)
                        _ingester.PropertyChanged -= ingester_PropertyChanged;
                    _ingester = value;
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

            // The radio buttons then follow Mode changes made from anywhere else, not only from
            // this panel.
            this.Ingester.PropertyChanged += ingester_PropertyChanged;

            // This sync runs after subscribing, so the initial check reflects the current Mode.
            SetControlState();
        }

        /// <summary>
        /// This method is responsible for setting all components of the Ingest Mode Panel to the proper state
        /// based upon the current Ingester object Mode property value. 
        /// </summary>
        private void SetControlState()
        {
            switch (this.Ingester.Mode)
            {
                case IngestFile.IngestModes.Standard:
                    {
                        // Setting Checked raises CheckedChanged. The handler then finds Mode
                        // already equal and does not write it back, so the two directions never
                        // loop. Checking one button clears the others in the same group box.
                        if (!radioStandardMode.Checked)
                        {
                            radioStandardMode.Checked = true;
                        }
                        return;
                    }

                case IngestFile.IngestModes.ChangeExtension:
                    {
                        if (!radioExtensionMode.Checked)
                        {
                            radioExtensionMode.Checked = true;
                        }
                        return;
                    }

                case IngestFile.IngestModes.StackSwap:
                    {
                        if (!radioStackSwapMode.Checked)
                        {
                            radioStackSwapMode.Checked = true;
                        }
                        return;
                    }

                case IngestFile.IngestModes.UsingMCFields:
                    {
                        if (!radioMCFieldMode.Checked)
                        {
                            radioMCFieldMode.Checked = true;
                        }
                        return;
                    }

                default:
                    // A new IngestModes value needs a case here and in
                    // panelIngesterModeOptions.SwapOptionsPanel, or selecting it throws.
                    throw new NotImplementedException("IngestFile Ingest Mode not implemented: " + this.Ingester.Mode);
            }
        }
        
        #endregion

        #region Event Handlers

        #region Mode Radio Buttons

        /// <summary>
        /// Responds to mode change to Standard.
        /// </summary>
        private void radioStandardMode_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires for the button being cleared as well as the one being checked.
            // Only the checked button writes, and only when Mode differs.
            if (radioStandardMode.Checked && this.Ingester.Mode != IngestFile.IngestModes.Standard)
            {
                this.Ingester.Mode = IngestFile.IngestModes.Standard;
            }
        }

        /// <summary>
        /// Responds to mode change to Change Extension.
        /// </summary>
        private void radioExtensionMode_CheckedChanged(object sender, EventArgs e)
        {
            if (radioExtensionMode.Checked && this.Ingester.Mode != IngestFile.IngestModes.ChangeExtension)
            {
                this.Ingester.Mode = IngestFile.IngestModes.ChangeExtension;
            }
        }

        /// <summary>
        /// Responds to mode change to Stack Swap.
        /// </summary>
        private void radioStackSwapMode_CheckedChanged(object sender, EventArgs e)
        {
            if (radioStackSwapMode.Checked && this.Ingester.Mode != IngestFile.IngestModes.StackSwap)
            {
                this.Ingester.Mode = IngestFile.IngestModes.StackSwap;
            }
        }

        /// <summary>
        /// Responds to mode change to Using MC Fields.
        /// </summary>
        private void radioMCFieldMode_CheckedChanged(object sender, EventArgs e)
        {
            if (radioMCFieldMode.Checked && this.Ingester.Mode != IngestFile.IngestModes.UsingMCFields)
            {
                this.Ingester.Mode = IngestFile.IngestModes.UsingMCFields;
            }
        }
        #endregion

        /// <summary>
        /// This method is responsible for responding to changes to the Ingester object's properties and take
        /// appropriate action to update any components on this panel.
        /// </summary>
        private void ingester_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Other property names leave the buttons unchanged.
                case "Mode":
                    {
                        SetControlState();
                        return;
                    }
            }
        }

        #endregion
    }
}
