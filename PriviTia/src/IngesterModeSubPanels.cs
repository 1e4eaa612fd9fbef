using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PriviTia.COM;

namespace PriviTia
{
    /// <summary>
    /// Base of the four sub-panels of panelIngesterModeOptions: a group box titled PanelTitleText
    /// holding the Ingester settings that one mode uses. The controls show the Ingester's values
    /// and write them back, and follow changes made to the Ingester elsewhere, as
    /// panelIngesterMode does.
    /// </summary>
    public class IngesterModeOptionsPanel : UserControl, IIngesterModePanel
    {
        private readonly GroupBox _groupBox = new GroupBox { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel _layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        private readonly Dictionary<string, Action> _showValue = new Dictionary<string, Action>();
        private Ingester _ingester;

        public IngesterModeOptionsPanel()
        {
            _groupBox.Controls.Add(_layout);
            this.Controls.Add(_groupBox);
            this.Size = new Size(462, 282);
        }

        /// <summary>
        /// A null assignment is ignored, as in the other Ingester panels.
        /// </summary>
        public Ingester Ingester
        {
            get { return _ingester; }
            set
            {
                if (value == null)
                {
                    return;
                }
                if (_ingester != null)
                {
                    _ingester.PropertyChanged -= ingester_PropertyChanged;
                }
                _ingester = value;
                _ingester.PropertyChanged += ingester_PropertyChanged;
                foreach (Action show in _showValue.Values)
                {
                    show();
                }
            }
        }

        public string PanelTitleText
        {
            get { return _groupBox.Text; }
            set { _groupBox.Text = value; }
        }

        /// <summary>
        /// A check box for one of the Ingester's bool settings.
        /// </summary>
        protected void AddCheckBox(string propertyName, string text)
        {
            PropertyInfo property = typeof(Ingester).GetProperty(propertyName);
            var checkBox = new CheckBox { Name = "checkBox" + propertyName, Text = text, AutoSize = true };
            _showValue[propertyName] = () =>
            {
                if (checkBox.Checked != (bool)property.GetValue(Ingester))
                    checkBox.Checked = (bool)property.GetValue(Ingester);
            };
            checkBox.CheckedChanged += (sender, e) =>
            {
                if (Ingester != null && checkBox.Checked != (bool)property.GetValue(Ingester))
                    property.SetValue(Ingester, checkBox.Checked);
            };
            _layout.Controls.Add(checkBox);
        }

        /// <summary>
        /// A list of the ingest types for the Ingester's IngestType.
        /// </summary>
        protected void AddIngestTypeChoice()
        {
            _layout.Controls.Add(new Label { Text = "Ingest Type:", AutoSize = true });
            var comboBox = new ComboBox { Name = "comboBoxIngestType", DropDownStyle = ComboBoxStyle.DropDownList };
            comboBox.Items.AddRange(new object[] { IngestFile.IngestTypes.Clone, IngestFile.IngestTypes.Stack, IngestFile.IngestTypes.Replace });
            _showValue["IngestType"] = () =>
            {
                if (!Ingester.IngestType.Equals(comboBox.SelectedItem))
                    comboBox.SelectedItem = Ingester.IngestType;
            };
            comboBox.SelectedIndexChanged += (sender, e) =>
            {
                if (Ingester != null && comboBox.SelectedItem != null && !Ingester.IngestType.Equals(comboBox.SelectedItem))
                    Ingester.IngestType = (IngestFile.IngestTypes)comboBox.SelectedItem;
            };
            _layout.Controls.Add(comboBox);
        }

        /// <summary>
        /// A text box for the Ingester's NewExtension; text the Ingester refuses is not stored.
        /// </summary>
        protected void AddExtensionBox()
        {
            _layout.Controls.Add(new Label { Text = "New Extension:", AutoSize = true });
            var textBox = new TextBox { Name = "textBoxNewExtension" };
            _showValue["NewExtension"] = () =>
            {
                if (textBox.Text != (Ingester.NewExtension ?? string.Empty))
                    textBox.Text = Ingester.NewExtension ?? string.Empty;
            };
            textBox.TextChanged += (sender, e) =>
            {
                if (Ingester == null || textBox.Text == (Ingester.NewExtension ?? string.Empty))
                    return;
                try
                {
                    Ingester.NewExtension = textBox.Text;
                }
                catch (ArgumentException)
                {
                }
            };
            _layout.Controls.Add(textBox);
        }

        protected void AddNote(string text)
        {
            _layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(440, 0) });
        }

        /// <summary>
        /// The standard settings: ingest type, the clone and stack choices, source deletion and type
        /// matching.
        /// </summary>
        protected void AddStandardSettings()
        {
            AddIngestTypeChoice();
            AddCheckBox("CloneOnlyStats", "Clone only statistics");
            AddCheckBox("StackClone", "Clone the source's metadata when stacking");
            AddCheckBox("AddAsStackTop", "Add as the new stack top");
            AddCheckBox("DeleteSource", "Delete the source file");
            AddCheckBox("OverrideTypeMatching", "Override media type matching");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _ingester != null)
            {
                _ingester.PropertyChanged -= ingester_PropertyChanged;
            }
            base.Dispose(disposing);
        }

        private void ingester_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Action show;
            if (_showValue.TryGetValue(e.PropertyName, out show))
            {
                show();
            }
        }
    }

    /// <summary>
    /// Settings of the Standard mode.
    /// </summary>
    public class panelStandardOptions : IngesterModeOptionsPanel
    {
        public panelStandardOptions()
        {
            AddStandardSettings();
        }
    }

    /// <summary>
    /// Settings of the Change Extension mode: the new extension and the standard settings.
    /// </summary>
    public class panelChangeExtensionOptions : IngesterModeOptionsPanel
    {
        public panelChangeExtensionOptions()
        {
            AddExtensionBox();
            AddStandardSettings();
        }
    }

    /// <summary>
    /// Settings of the Stack Swap mode, which always replaces.
    /// </summary>
    public class panelStackSwapOptions : IngesterModeOptionsPanel
    {
        public panelStackSwapOptions()
        {
            AddCheckBox("DeleteSource", "Delete the source file");
        }
    }

    /// <summary>
    /// The Using MC Fields mode has no settings of its own.
    /// </summary>
    public class panelMCFieldsOptions : IngesterModeOptionsPanel
    {
        public panelMCFieldsOptions()
        {
            AddNote("Each file's PriviTia-* fields in Media Center decide how it is ingested (PriviTia-IngestMode, PriviTia-IngestType, PriviTia-NewFilename, PriviTia-NewExtension, PriviTia-CloneOnlyStats, PriviTia-DeleteSourceFile, PriviTia-StackAddAsTop, PriviTia-StackCloneSource).");
        }
    }
}
