/*
 * Checks how IngesterOptions moves Ingester settings to and from Settings.Default, and how two
 * WinForms panels bind to an Ingester. The options test stores values, loads them into an Ingester
 * and feeds in out-of-range values to see them reset. It then saves and reloads the stored
 * settings. The panel tests host each panel in a shown Form and assign the Ingester. They then
 * change values from both the control side and the Ingester side, finding child controls by name
 * with Find, to confirm that both sides stay in step.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using global::PriviTia;
using PriviTia.COM;
using Xunit;
using Settings = global::PriviTia.Properties.Settings;

namespace prirenix.Tests.PriviTia
{
    public class IngesterPanelsAndOptionsTests
    {
        private readonly StandInLibrary _library = new StandInLibrary();

        [Fact]
        public void LoadAppliesAndRepairsStoredSettingsAndSaveStoresThem()
        {
            Settings.Default.BackupFirst = true;
            Settings.Default.IngestMode = (int)IngestFile.IngestModes.ChangeExtension;
            Settings.Default.IngestType = (int)IngestFile.IngestTypes.Stack;
            Settings.Default.SourceType = (int)Ingester.SourceTypes.Playlist;
            Settings.Default.DeleteSource = true;
            Settings.Default.NewExtension = "mkv";
            var ingester = new Ingester { BackupFirst = true };
            var options = new IngesterOptions();
            // Saving before any Ingester has been loaded is expected to throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => options.SaveIngesterSettings());

            options.LoadIngesterSettings(ingester);
            // Loading sets BackupFirst to false even though both the stored setting and the
            // ingester were true.
            Assert.False(ingester.BackupFirst);
            Assert.Equal(IngestFile.IngestModes.ChangeExtension, ingester.Mode);
            Assert.Equal(IngestFile.IngestTypes.Stack, ingester.IngestType);
            Assert.Equal(Ingester.SourceTypes.Playlist, ingester.SourceType);
            Assert.True(ingester.DeleteSource);
            Assert.Equal("mkv", ingester.NewExtension);

            // Invalid stored values follow: mode 9 and source type 5 fall outside their enums, the
            // type is negative and the extension contains a dot. After loading, each stored
            // setting is expected back at the value loaded in the step above (ChangeExtension,
            // Stack, Playlist, "mkv").
            Settings.Default.IngestMode = 9;
            Settings.Default.IngestType = -1;
            Settings.Default.SourceType = 5;
            Settings.Default.NewExtension = "a.b";
            options.LoadIngesterSettings(ingester);
            Assert.Equal((int)IngestFile.IngestModes.ChangeExtension, Settings.Default.IngestMode);
            Assert.Equal((int)IngestFile.IngestTypes.Stack, Settings.Default.IngestType);
            Assert.Equal((int)Ingester.SourceTypes.Playlist, Settings.Default.SourceType);
            Assert.Equal("mkv", Settings.Default.NewExtension);
            Assert.Equal("mkv", ingester.NewExtension);

            // An empty extension is saved as is. Under StackSwap the type is stored as Replace,
            // although Stack was loaded earlier.
            ingester.NewExtension = "";
            ingester.Mode = IngestFile.IngestModes.StackSwap;
            options.SaveIngesterSettings();
            // Reload rereads the persisted settings, so the assertions below see what Save
            // actually wrote and not the values held in memory.
            Settings.Default.Reload();
            Assert.Equal("", Settings.Default.NewExtension);
            Assert.Equal((int)IngestFile.IngestModes.StackSwap, Settings.Default.IngestMode);
            Assert.Equal((int)IngestFile.IngestTypes.Replace, Settings.Default.IngestType);
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants by control name and needs exactly one match; Single throws
            // if the name is absent or repeated.
            return (T)parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void ModePanelFollowsAndSetsTheMode()
        {
            var ingester = new Ingester { Mode = IngestFile.IngestModes.StackSwap };
            using (var form = new Form())
            {
                var panel = new panelIngesterMode();
                form.Controls.Add(panel);
                form.Show();
                // The panel stays disabled until an Ingester is assigned.
                Assert.False(panel.Enabled);
                panel.Ingester = ingester;
                Assert.True(panel.Enabled);
                Assert.True(Find<RadioButton>(panel, "radioStackSwapMode").Checked);

                // Binding runs both ways. Checking a radio button sets ingester.Mode and unchecks
                // the others, and setting Mode in code checks the matching button.
                Find<RadioButton>(panel, "radioExtensionMode").Checked = true;
                Assert.Equal(IngestFile.IngestModes.ChangeExtension, ingester.Mode);
                Assert.False(Find<RadioButton>(panel, "radioStackSwapMode").Checked);

                ingester.Mode = IngestFile.IngestModes.UsingMCFields;
                Assert.True(Find<RadioButton>(panel, "radioMCFieldMode").Checked);
                Assert.False(Find<RadioButton>(panel, "radioExtensionMode").Checked);
            }
        }

        [Fact]
        public void ModeOptionsPanelShowsTheCurrentModesSettings()
        {
            var ingester = new Ingester { Mode = IngestFile.IngestModes.Standard };
            // Holds one options panel per mode, in the order that the Visible/Enabled arrays below
            // follow.
            string[] names = { "standardOptionsPanel", "changeExtOptionsPanel", "stackSwapOptionsPanel", "usingMCFieldsOptionsPanel" };
            using (var form = new Form())
            {
                var panel = new panelIngesterModeOptions();
                form.Controls.Add(panel);
                form.Show();
                // The title is set before binding, and each of the four panels is then expected to
                // hold a GroupBox showing that text.
                panel.PanelTitleText = "Options";
                panel.Ingester = ingester;
                // Only the panel for the current mode, Standard, is both visible and enabled.
                Assert.Equal(new[] { true, false, false, false }, names.Select(n => Find<Control>(panel, n).Visible && Find<Control>(panel, n).Enabled));
                Assert.All(names, n => Assert.Contains(Find<Control>(panel, n).Controls.OfType<GroupBox>(), g => g.Text == "Options"));

                var standard = Find<Control>(panel, "standardOptionsPanel");
                Find<ComboBox>(standard, "comboBoxIngestType").SelectedItem = IngestFile.IngestTypes.Stack;
                Assert.Equal(IngestFile.IngestTypes.Stack, ingester.IngestType);
                Find<CheckBox>(standard, "checkBoxDeleteSource").Checked = true;
                Assert.True(ingester.DeleteSource);
                // A change made on the ingester flows back into the panel's check box.
                ingester.CloneOnlyStats = true;
                Assert.True(Find<CheckBox>(standard, "checkBoxCloneOnlyStats").Checked);

                ingester.Mode = IngestFile.IngestModes.ChangeExtension;
                Assert.Equal(new[] { false, true, false, false }, names.Select(n => Find<Control>(panel, n).Visible));
                var change = Find<Control>(panel, "changeExtOptionsPanel");
                // The ChangeExtension panel shows the Stack type that was picked on the Standard
                // panel, because both panels bind the same ingester.
                Assert.Equal(IngestFile.IngestTypes.Stack, Find<ComboBox>(change, "comboBoxIngestType").SelectedItem);
                Find<TextBox>(change, "textBoxNewExtension").Text = "mkv";
                Assert.Equal("mkv", ingester.NewExtension);
                // Text containing a dot is not taken, so NewExtension keeps "mkv".
                Find<TextBox>(change, "textBoxNewExtension").Text = "a.b";
                Assert.Equal("mkv", ingester.NewExtension);

                ingester.Mode = IngestFile.IngestModes.StackSwap;
                var swap = Find<Control>(panel, "stackSwapOptionsPanel");
                Assert.True(swap.Visible && swap.Enabled);
                // DeleteSource, which was set on the Standard panel, shows here too, and
                // unchecking it clears the ingester's value.
                Assert.True(Find<CheckBox>(swap, "checkBoxDeleteSource").Checked);
                Find<CheckBox>(swap, "checkBoxDeleteSource").Checked = false;
                Assert.False(ingester.DeleteSource);

                ingester.Mode = IngestFile.IngestModes.UsingMCFields;
                Assert.True(Find<Control>(panel, "usingMCFieldsOptionsPanel").Visible);
                Assert.False(swap.Visible);
            }
        }
    }
}
