/*
 * Checks that settings kept under the program's registry key reach MainForm and Tracker, and that
 * saving writes them back. Window bounds are restored when the window is shown and stored when it
 * closes, and the local web server starts with the window. The Save button stores the fields only
 * while a pilot name and ID are given. A new Tracker is built after each save to read the values
 * back, as a restart would.
 */
using Microsoft.Win32;
using System.Drawing;
using Xunit;

namespace BelriVik.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void MainWindowOpensAtSavedBoundsServesTheWebAndSavesOnClose()
        {
            TestEnv.Reset();
            // The bounds are written as DWORDs before the window is created, so they are in place
            // when it is shown.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TALTANOR"))
            {
                key.SetValue("MainFormX", 40, RegistryValueKind.DWord);
                key.SetValue("MainFormY", 30, RegistryValueKind.DWord);
                key.SetValue("MainFormWidth", 820, RegistryValueKind.DWord);
                key.SetValue("MainFormHeight", 600, RegistryValueKind.DWord);
            }
            var form = new MainForm();
            form.Show();
            Assert.Equal(new Rectangle(40, 30, 820, 600), form.Bounds);
            Assert.True(form.tracker.IsWebSrvRunning);
            // Before any sim data arrives, the root path answers with a text that contains "no
            // data".
            Assert.Contains("no data", TestEnv.Get("http://127.0.0.1:" + form.tracker.httpPort + "/"));
            form.Bounds = new Rectangle(60, 50, 800, 580);
            form.Close();
            var restarted = new Tracker();
            // Closing the window stored the new bounds, and a fresh Tracker reads them back.
            Assert.Equal(new Rectangle(60, 50, 800, 580), new Rectangle(restarted.MainFormX, restarted.MainFormY, restarted.MainFormWidth, restarted.MainFormHeight));
        }

        [Fact]
        public void SettingsSurviveARestartButNotWithoutAPilot()
        {
            TestEnv.Reset();
            var form = new MainForm();
            TestEnv.Field<System.Windows.Forms.TextBox>(form, "txtPort").Text = "55123";
            TestEnv.Field<System.Windows.Forms.CheckBox>(form, "chkSpeedImperial").Checked = false;
            TestEnv.Field<System.Windows.Forms.CheckBox>(form, "chkRecorder").Checked = true;
            TestEnv.Field<System.Windows.Forms.TextBox>(form, "txtSimbriefId").Text = "annaglider";
            // The Save handler is called directly instead of through a click.
            form.btnSave_Click(null, null);
            var restarted = new Tracker();
            Assert.Equal(55123, restarted.httpPort);
            Assert.False(restarted.IsSpeedImperial);
            Assert.True(restarted.IsFlightRecorder);
            Assert.Equal("annaglider", restarted.SimbriefId);

            // An empty pilot name and a blank ID make the next save be refused as a whole.
            TestEnv.Field<System.Windows.Forms.TextBox>(form, "txtPilotName").Text = "";
            TestEnv.Field<System.Windows.Forms.TextBox>(form, "txtPilotID").Text = " ";
            TestEnv.Field<System.Windows.Forms.TextBox>(form, "txtPort").Text = "55124";
            form.btnSave_Click(null, null);
            // The port stays at the earlier saved 55123 and the pilot name stays as Reset wrote
            // it.
            Assert.Equal(55123, new Tracker().httpPort);
            Assert.Equal("Anna", new Tracker().PilotName);
            form.Dispose();
        }
    }
}
