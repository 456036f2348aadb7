/*
 * Tests the preview control of CustomizeOpenFileDialog by writing log files into a fresh temp
 * folder and reading back the texts of its eight named labels. Most tests call OnFileNameChanged
 * directly, in the order the dialog uses: the folder first, then the file. One test drives the
 * real dialog with a timer that acts from inside its modal loop. The assembly attribute runs tests
 * one at a time, because they share the registry value, the current culture and
 * Application.OpenForms.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class CustomizeOpenFileDialogTests : IDisposable
    {
        /// <summary>
        /// Registry key whose TempUnit value switches the preview to Fahrenheit; only the
        /// Fahrenheit test writes it, and it restores the value afterwards.
        /// </summary>
        private const string SettingsKey = @"SOFTWARE\Lansano Electronics Ltd.\EL-USB-RT\Settings";

        /// <summary>
        /// Header row of a CSV export. A good row has at least its nine fields, in this column
        /// order.
        /// </summary>
        private const string CsvHeader = "Temperature\\Humidity Graph,Time,Celsius(\u00B0C),High Alarm,Low Alarm,Humidity(%rh),High Alarm rh, Low Alarm rh,dew point(\u00B0C)";

        /// <summary>
        /// Label names in the order every comparison below uses: start time, duration, then
        /// maximum, minimum and average temperature, then the same three for humidity.
        /// </summary>
        private static readonly string[] Labels = { "lblStartedTime", "lblDurationTime", "lblMaxTemp", "lblMinTemp", "lblAverageTemp", "lblMaxHumidity", "lblMinHumidity", "lblAverageHumidity" };

        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "preview-tests-" + Guid.NewGuid().ToString("N"));

        public CustomizeOpenFileDialogTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string WriteFile(string name, params string[] lines)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// The separator is also in the file name, so '=' gives "log=.txt", the name the dialog
        /// test selects. The " +018.0" value shows that a leading space and sign are accepted; it
        /// is shown as "18.0".
        /// </summary>
        private string WriteMetaData(char separator)
        {
            return WriteFile("log" + separator + ".txt", "[MetaData]", "Started" + separator + "05/14/2024 09:15:00", "Duration" + separator + "50:30:00",
                "MaxTemp" + separator + "+025.5", "MinTemp" + separator + " +018.0", "AvgTemp" + separator + "+021.3",
                "MaxRH" + separator + "65", "MinRH" + separator + "40", "AvgRH" + separator + "52.5");
        }

        private static string[] Texts(Control preview)
        {
            // Find with true searches nested containers, and [0] throws if a label is missing.
            return Array.ConvertAll(Labels, name => preview.Controls.Find(name, true)[0].Text);
        }

        /// <summary>
        /// Notifies as the dialog does: the folder as it opens, then the file the user selects.
        /// </summary>
        private CustomizeOpenFileDialog.CustomizeOpenFileDialog Preview(string path)
        {
            CustomizeOpenFileDialog.CustomizeOpenFileDialog preview = new CustomizeOpenFileDialog.CustomizeOpenFileDialog();
            // The folder notification comes first, as when the dialog opens; without it a file
            // would not fill the labels, as the next test shows.
            preview.OnFileNameChanged(folder);
            preview.OnFileNameChanged(path);
            return preview;
        }

        [Fact]
        public void MetaDataWithEqualsFillsLabelsFromSecondNotification()
        {
            CustomizeOpenFileDialog.CustomizeOpenFileDialog preview = new CustomizeOpenFileDialog.CustomizeOpenFileDialog();
            string path = WriteMetaData('=');
            // As a first notification, even a file path leaves every label empty.
            preview.OnFileNameChanged(path);
            Assert.All(Texts(preview), text => Assert.Equal("", text));

            preview.OnFileNameChanged(path);
            // Started 05/14/2024 09:15:00 becomes "09:15:00 14 May 24". Duration 50:30:00 becomes
            // "2 Days 2 Hours": 50 hours is 2 days and 2 hours, and the 30 minutes are dropped.
            Assert.Equal(new[] { "09:15:00 14 May 24", "2 Days 2 Hours", "25.5", "18.0", "21.3", "65", "40", "52.5" }, Texts(preview));
            Assert.Equal("Temperature (\u00B0C)", preview.Controls.Find("gbxTemperature", true)[0].Text);
        }

        [Fact]
        public void MetaDataWithDashes()
        {
            Assert.Equal(new[] { "09:15:00 14 May 24", "2 Days 2 Hours", "25.5", "18.0", "21.3", "65", "40", "52.5" }, Texts(Preview(WriteMetaData('-'))));
        }

        [Fact]
        public void CsvExportIsSummarisedUpToTheFirstBadRow()
        {
            string path = WriteFile("export.csv", CsvHeader,
                "1,06/01/2024 08:00:00,20.5,30,10,40.5,80,20,6.1",
                "2,06/01/2024 09:00:00,22.0,30,10,50,80,20,11.2,0,0",
                "3,06/01/2024 11:30:00,24.5,30,10,45,80,20,12.0",
                "4,06/01/2024 12:00:00,30.0",
                "5,06/03/2024 12:00:00,40.0,30,10,90,80,20,12.0");
            // Rows 1 to 3 are counted, including row 2 with its extra fields. Row 4 has too few
            // fields and ends the summary, so the good row 5 is left out. Duration 08:00 to 11:30
            // shows whole hours: 3. The temperature average is (20.5+22+24.5)/3 = 22.33, and the
            // humidity average is (40.5+50+45)/3 = 45.17, shown as 45.2.
            Assert.Equal(new[] { "08:00:00 01 Jun 24", "0 Day 3 Hours", "24.5", "20.5", "22.33", "50", "40.5", "45.2" }, Texts(Preview(path)));

            // A row with every field but a blank temperature is bad too, and is left out.
            path = WriteFile("blank.csv", CsvHeader,
                "1,06/01/2024 08:00:00,20.5,30,10,40,80,20,6.1",
                "2,06/01/2024 09:00:00,22.0,30,10,50,80,20,11.2",
                "3,06/01/2024 10:00:00,,30,10,45,80,20,12.0");
            // Only rows 1 and 2 count: 1 hour, temperature average (20.5+22)/2 = 21.25, humidity
            // average 45.0.
            Assert.Equal(new[] { "08:00:00 01 Jun 24", "0 Day 1 Hour", "22.0", "20.5", "21.25", "50", "40", "45.0" }, Texts(Preview(path)));
        }

        [Fact]
        public void FahrenheitSettingConvertsTemperatures()
        {
            // CreateSubKey also creates a missing key. The previous value is saved so that the
            // finally block can restore it.
            RegistryKey settings = Registry.CurrentUser.CreateSubKey(SettingsKey);
            object saved = settings.GetValue("TempUnit");
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                settings.SetValue("TempUnit", "Fahrenheit");
                // The file's values use a decimal point whatever the user's locale.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                CustomizeOpenFileDialog.CustomizeOpenFileDialog preview = Preview(WriteMetaData('='));
                // The three temperature labels at indexes 2 to 4: 25.5 °C × 9/5 + 32 = 77.9, 18.0
                // → 64.4, and 21.3 → 70.34, shown as 70.3.
                Assert.Equal(new[] { "77.9", "64.4", "70.3" }, new ArraySegment<string>(Texts(preview), 2, 3));
                Assert.Equal("Temperature (\u00B0F)", preview.Controls.Find("gbxTemperature", true)[0].Text);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                if (saved == null)
                {
                    // A value that was absent before the test is removed again; with false,
                    // DeleteValue does not throw when the value is missing.
                    settings.DeleteValue("TempUnit", false);
                }
                else
                {
                    settings.SetValue("TempUnit", saved);
                }
                settings.Close();
            }
        }

        [Fact]
        public void UnknownFormatBlanksLabelsAndMarksFileInvalid()
        {
            CustomizeOpenFileDialog.CustomizeOpenFileDialog preview = Preview(WriteMetaData('='));
            // A good file is loaded first, so that the flag is seen going from false to true.
            Assert.False(preview.bInvalidFile);

            // The message box is modal: close it from inside its own loop.
            Timer closer = new Timer { Interval = 100 };
            // Closes the newest open form, which is expected to be the message box about the
            // unreadable file.
            closer.Tick += (sender, e) => Application.OpenForms[Application.OpenForms.Count - 1].Close();
            closer.Start();
            preview.OnFileNameChanged(WriteFile("notes.txt", "Shopping list", "milk"));
            // Stopped so that it cannot close a form in a later test.
            closer.Stop();

            Assert.All(Texts(preview), text => Assert.Equal("", text));
            Assert.True(preview.bInvalidFile);
        }

        [Fact]
        public void ShowDialogPreviewsTheFileSelectedInTheDialog()
        {
            WriteMetaData('=');
            CustomizeOpenFileDialog.CustomizeOpenFileDialog preview = new CustomizeOpenFileDialog.CustomizeOpenFileDialog();
            preview.OpenDialog.InitialDirectory = folder;
            Form dialog = null;
            ListView fileView = null;
            string[] shown = null;

            // The timer plays the user. Its tick runs from within the dialog's modal loop, after
            // OnDialogIdle has placed the preview.
            Timer user = new Timer { Interval = 300 };
            user.Tick += (sender, e) =>
            {
                // Stopped at once so the tick runs only once.
                user.Stop();
                dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                foreach (Control control in dialog.Controls)
                {
                    // Keeps the last ListView among the dialog's direct controls, the same one
                    // OnDialogIdle picks.
                    fileView = control as ListView ?? fileView;
                }
                // Selecting the item raises SelectedIndexChanged, which loads the file into the
                // preview. The labels are read before the dialog closes.
                fileView.Items.Cast<ListViewItem>().First(item => item.Text == "log=.txt").Selected = true;
                shown = Texts(preview);
                dialog.Close();
            };
            user.Start();
            preview.ShowDialog();

            Assert.Same(dialog, preview.Parent);
            // Checks the layout from OnDialogIdle: the preview sits below the file list and
            // overlaps no visible control of the dialog.
            Assert.True(preview.Top >= fileView.Bottom);
            foreach (Control control in dialog.Controls)
            {
                Assert.True(control == preview || !control.Visible || !control.Bounds.IntersectsWith(preview.Bounds), control.ToString());
            }
            Assert.Equal(new[] { "09:15:00 14 May 24", "2 Days 2 Hours", "25.5", "18.0", "21.3", "65", "40", "52.5" }, shown);
        }
    }

}
