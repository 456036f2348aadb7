/*
 * Adds a summary panel to a file-open dialog that shows the start time, duration and max, min and
 * average temperature and humidity of the selected log file. When OnFileNameChanged is called,
 * ParseDataInFile reads the file and returns eight strings in a fixed order. It handles a text
 * format with a metadata header itself and passes a comma-separated format to
 * CalculateMinMaxValue, which computes the figures from every row. OnFileNameChanged then formats
 * those strings into the labels built by InitializeComponent. CheckForCelsius reads a per-user
 * registry setting to decide whether temperatures are shown as read or converted to Fahrenheit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using CustomizeOpenFileDialog.OS;
using Microsoft.Win32;
using CustomizeOpenFileDialog.Controls;

namespace CustomizeOpenFileDialog
{
    public class CustomizeOpenFileDialog : OpenFileDialogEx
    {
        #region Private Variables

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox gbxHumidity;
        private System.Windows.Forms.GroupBox gbxTemperature;
        private System.Windows.Forms.GroupBox gbxLog;

        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;

        private System.Windows.Forms.Label lblAverageHumidity;
        private System.Windows.Forms.Label lblMinHumidity;
        private System.Windows.Forms.Label lblMaxHumidity;
        private System.Windows.Forms.Label lblAverageTemp;
        private System.Windows.Forms.Label lblMinTemp;
        private System.Windows.Forms.Label lblMaxTemp;
        private System.Windows.Forms.Label lblDurationTime;
        private System.Windows.Forms.Label lblStartedTime;

        #endregion

        /// <summary>
        /// Counts calls to OnFileNameChanged. The first call after construction is ignored, and
        /// parsing starts from the second.
        /// </summary>
        private int count = 0;

        /// <summary>
        /// Set to true by ParseDataInFile when the file's first non-blank line is not a recognised
        /// header. Nothing in this class sets it back to false.
        /// </summary>
        public bool bInvalidFile = false;

        private System.ComponentModel.IContainer components = null;

        public CustomizeOpenFileDialog()
        {

            InitializeComponent();
        }

        /// <summary>
        /// Any exception, such as a bad date or a short array, is swallowed here. Labels that were
        /// already assigned before the exception keep their new text, and the rest keep their old
        /// text.
        /// </summary>
        public override void OnFileNameChanged(string filePath)
        {
            try
            {
                count++;
                if (count > 1)
                {
                    string[] dataParts = ParseDataInFile(filePath);
                    // Null means an unrecognised or unreadable file, so all eight labels are blanked.
                    if (dataParts == null)
                    {
                        lblStartedTime.Text = string.Empty;
                        lblDurationTime.Text = string.Empty;
                        lblMaxTemp.Text = string.Empty;
                        lblMinTemp.Text = string.Empty;
                        lblAverageTemp.Text = string.Empty;
                        lblMaxHumidity.Text = string.Empty;
                        lblMinHumidity.Text = string.Empty;
                        lblAverageHumidity.Text = string.Empty;
                    }
                    else
                    {
                        // The start string is parsed with en-US rules. It is shown as 24-hour
                        // time, then the day, the abbreviated month and a two-digit year.
                        lblStartedTime.Text = Convert.ToDateTime(dataParts[0], CultureInfo.GetCultureInfo("en-us")).ToString("HH:mm:ss dd MMM yy", CultureInfo.GetCultureInfo("en-us"));

                        // Pads the duration to three hour digits so that the first three
                        // characters are the whole hours. For example, "5:30:00" (7 characters)
                        // becomes "005:30:00", and "51:15:00" (8 characters) becomes "051:15:00".
                        if (dataParts[1].Length == 8)
                        {
                            dataParts[1] = "0" + dataParts[1];
                        }
                        else if (dataParts[1].Length == 7)
                        {
                            dataParts[1] = "00" + dataParts[1];
                        }

                        // Takes the three hour digits. For example, "051:15:00" gives "051", which
                        // is 51 hours. Minutes and seconds are dropped.
                        string DurationHours = (dataParts[1]).ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ').Substring(0, 3);

                        // Splits the hours into days and hours. For example, 51 gives 2 days and 3
                        // hours.
                        int iday = Convert.ToInt16(DurationHours) / 24;
                        int ihr = Convert.ToInt16(DurationHours) % 24;

                        string durationtime = string.Empty;
                        // The plural "Days" is used only when iday is greater than 1, and "Hours"
                        // only when ihr is greater than 1. So 51 hours shows as "2 Days 3 Hours",
                        // and 24 hours shows as "1 Day 0 Hour".
                        if (iday > 1 && ihr > 1)
                        {
                            durationtime = iday.ToString(CultureInfo.GetCultureInfo("en-us")) + " Days " + ihr.ToString(CultureInfo.GetCultureInfo("en-us")) + " Hours";
                        }
                        else if (iday <= 1 && ihr > 1)
                        {
                            durationtime = iday.ToString(CultureInfo.GetCultureInfo("en-us")) + " Day " + ihr.ToString(CultureInfo.GetCultureInfo("en-us")) + " Hours";
                        }
                        else if (iday > 1)
                        {
                            durationtime = iday.ToString(CultureInfo.GetCultureInfo("en-us")) + " Days " + ihr.ToString(CultureInfo.GetCultureInfo("en-us")) + " Hour";
                        }
                        else
                        {
                            durationtime = iday.ToString(CultureInfo.GetCultureInfo("en-us")) + " Day " + ihr.ToString(CultureInfo.GetCultureInfo("en-us")) + " Hour";
                        }

                        lblDurationTime.Text = durationtime;

                        // In the Celsius branch, values are shown as read, with leading '+',
                        // spaces and zeros removed. For example, "+05.2" shows as "5.2".
                        if (CheckForCelsius() == true)
                        {
                            this.gbxTemperature.Text = "Temperature (°C)";
                            lblMaxTemp.Text = dataParts[2].TrimStart('+', ' ', '0');
                            lblMinTemp.Text = dataParts[3].TrimStart('+', ' ', '0');
                            lblAverageTemp.Text = dataParts[4].TrimStart('+', ' ', '0');
                        }
                        else
                        {
                            this.gbxTemperature.Text = "Temperature (°F)";
                            // F = 1.8 × C + 32, e.g. 25.0 becomes 77.0. The values are read and
                            // written with en-US rules. The "00.0" format pads to two integer digits,
                            // so a result of 5.0 shows as "05.0".
                            double maxTempInFahrenheit = 1.800 * Convert.ToDouble(dataParts[2].TrimStart('+', ' ', '0'), CultureInfo.GetCultureInfo("en-us")) + 32;
                            double minTempInFahrenheit = 1.800 * Convert.ToDouble(dataParts[3].TrimStart('+', ' ', '0'), CultureInfo.GetCultureInfo("en-us")) + 32;
                            double avgTempInFahrenheit = 1.800 * Convert.ToDouble(dataParts[4].TrimStart('+', ' ', '0'), CultureInfo.GetCultureInfo("en-us")) + 32;
                            lblMaxTemp.Text = maxTempInFahrenheit.ToString("00.0", CultureInfo.GetCultureInfo("en-us"));
                            lblMinTemp.Text = minTempInFahrenheit.ToString("00.0", CultureInfo.GetCultureInfo("en-us"));
                            lblAverageTemp.Text = avgTempInFahrenheit.ToString("00.0", CultureInfo.GetCultureInfo("en-us"));
                        }

                        // Humidity strings are shown exactly as ParseDataInFile returned them, in
                        // either unit mode.
                        lblMaxHumidity.Text = dataParts[5];
                        lblMinHumidity.Text = dataParts[6];
                        lblAverageHumidity.Text = dataParts[7];

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns eight strings in the order start, duration, max/min/avg temperature, max/min/avg
        /// humidity. Returns null, after a message box, for an unrecognised first line. Other
        /// exceptions are swallowed and also give null.
        /// </summary>
        private string[] ParseDataInFile(string filename)
        {
            // Declared outside the try so that the finally block can close the reader whatever
            // path is taken.
            TextReader Reader = null;
            string[] DataParts = null;
            try
            {
                Reader = new StreamReader(filename);
                string Line = string.Empty;
                DataParts = new string[8];
                int i = 0;
                // The += keeps Line as an empty string rather than null when the file is empty.
                Line += Reader.ReadLine();
                // Skips leading blank lines. The loop stops at the first non-empty line, or at end
                // of file when ReadLine returns null.
                while (Line == "")
                    Line = Reader.ReadLine();
                if (Line == "[MetaData]")
                {

                    // Appends the next eight lines, each followed by "\n". The header itself gets
                    // no newline, so the first data line follows "[MetaData]" directly.
                    while (i++ < 8)
                        Line = Line + Reader.ReadLine() + "\n";
                    // "[MetaData]" is 10 characters long, so this looks for '=' in the first 20
                    // characters of the first data line. If none is found, '-' is used as the
                    // key/value separator instead.
                    if (Line.Substring(10, 20).Contains("="))
                    {
                        // Splitting on the separator and on '\n' gives the pieces
                        // "[MetaData]key1", value1, key2, value2, and so on. The values therefore
                        // sit at the odd indices 1 to 15, one for each of the eight lines, and the
                        // order of those lines sets the order of the result.
                        DataParts[0] = Line.Split('=', '\n')[1].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[1] = Line.Split('=', '\n')[3].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[2] = Line.Split('=', '\n')[5].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[3] = Line.Split('=', '\n')[7].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[4] = Line.Split('=', '\n')[9].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[5] = Line.Split('=', '\n')[11].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[6] = Line.Split('=', '\n')[13].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[7] = Line.Split('=', '\n')[15].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                    }
                    else
                    {
                        // Uses the same odd-index layout as the '=' branch, with '-' separating
                        // keys from values.
                        DataParts[0] = Line.Split('-', '\n')[1].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[1] = Line.Split('-', '\n')[3].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[2] = Line.Split('-', '\n')[5].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[3] = Line.Split('-', '\n')[7].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[4] = Line.Split('-', '\n')[9].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[5] = Line.Split('-', '\n')[11].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[6] = Line.Split('-', '\n')[13].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');
                        DataParts[7] = Line.Split('-', '\n')[15].ToString(CultureInfo.GetCultureInfo("en-us")).TrimStart(' ');

                    }
                }
                else if (Line == "Temperature\\Humidity Graph,Time,Celsius(\u00B0C),High Alarm,Low Alarm,Humidity(%rh),High Alarm rh, Low Alarm rh,dew point(\u00B0C)")
                {
                    // CalculateMinMaxValue opens the file again by name and reads it from the
                    // start, while Reader is still open here.
                    DataParts = CalculateMinMaxValue(filename);
                }
                else
                {
                    // The finally block still closes the reader after this early return.
                    MessageBox.Show("The file contains invalid data or is not an EL-USB-RT data file", "EL-USB-RT");
                    bInvalidFile = true;
                    return null;
                }
            }
            catch (Exception)
            {
                // Every exception gives null here, including exceptions thrown inside
                // CalculateMinMaxValue. OnFileNameChanged treats null by blanking all the labels.
                DataParts = null;
            }
            finally
            {
                // Reader is still null if the StreamReader constructor threw.
                if (Reader != null)
                {
                    Reader.Close();
                }
            }
            return DataParts;
        }

        /// <summary>
        /// Loads the rows of the comma-separated file into a table with DateTime, Temperature and
        /// Humidity columns. Reading stops at the first line that fails a check, or at end of file.
        /// The method then derives the start time, duration, extremes and averages from the rows
        /// loaded so far.
        /// </summary>
        private string[] CalculateMinMaxValue(string filename)
        {
            DataTable oDataTable = new DataTable("FileView");
            DataColumn oDataColumn;
            DataRow oDataRow;
            DataView dv, dvTemperature, dvHumdity;
            bool invalidData = false;
            TextReader Reader = new StreamReader(filename);
            string Line;
            string[] DataParts = new string[11];
            int k = 0;

            oDataColumn = new DataColumn("DateTime", typeof(System.DateTime));
            oDataTable.Columns.Add(oDataColumn);

            oDataColumn = new DataColumn("Temperature", typeof(float));
            oDataTable.Columns.Add(oDataColumn);

            oDataColumn = new DataColumn("Humidity", typeof(float));
            oDataTable.Columns.Add(oDataColumn);

            float Value;
            float minTemp = 0;
            float maxTemp = 0;
            float avgTemp = 0;
            float minHumidity = 0;
            float maxHumidity = 0;
            float avgHumidity = 0;
            try
            {
                // Reads and discards the header line that ParseDataInFile has already matched.
                Line = Reader.ReadLine();
                // invalidData serves as the stop flag for this loop. End of file also sets it, so
                // the loop ends at the first bad line or at the last line.
                while (!invalidData)
                {
                    Line = Reader.ReadLine();
                    if (Line != null)
                    {
                        oDataRow = oDataTable.NewRow();
                        DataParts = Line.Split(new char[] { ',' });
                        // Only lines with exactly 11 or 9 fields are accepted. Field 1 holds the
                        // timestamp, field 2 the temperature and field 5 the humidity.
                        if ((DataParts.Length == 11) || (DataParts.Length == 9))
                        {

                            if (DataParts[1].ToString() != "")
                            {
                                // ParseExact throws if the text does not match the format. The
                                // catch below then closes the reader, and the rows already added
                                // are still used.
                                oDataRow[0] = DateTime.ParseExact(DataParts[1].ToString(), "MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us"));
                            }
                            else
                            {
                                invalidData = true;
                            }

                            if (DataParts[2].ToString() != "")
                            {
                                // NumberStyles.Any with en-US rules accepts signs, thousands
                                // separators and a '.' decimal point.
                                if (float.TryParse(DataParts[2].ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-us"), out Value))
                                {
                                    oDataRow[1] = Value;
                                }
                                else
                                {
                                    invalidData = true;
                                }
                            }
                            else
                            {
                                invalidData = true;
                            }

                            if (DataParts[5].ToString() != "")
                            {
                                if (float.TryParse(DataParts[5].ToString(), NumberStyles.Any, CultureInfo.GetCultureInfo("en-us"), out Value))
                                {
                                    oDataRow[2] = Value;
                                }
                                else
                                {
                                    invalidData = true;
                                }
                            }
                            else
                            {
                                invalidData = true;
                            }

                            // A row is added only if its timestamp, temperature and humidity all
                            // parsed. The first failure both drops that row and ends the loop.
                            if (!invalidData)
                            {
                                oDataTable.Rows.Add(oDataRow);
                            }
                        }
                        else
                        {
                            invalidData = true;
                        }
                    }
                    else
                    {
                        invalidData = true;
                    }
                }
                Reader.Close();
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception)
            {
                Reader.Close();
            }

            // Each view sorts the same rows by one column. Its first and last entries give the
            // earliest and latest time, or the minimum and maximum value.
            dv = new DataView(oDataTable);
            dv.Sort = "DateTime";
            dvTemperature = new DataView(oDataTable);
            dvTemperature.Sort = "Temperature";
            dvHumdity = new DataView(oDataTable);
            dvHumdity.Sort = "Humidity";


            // If no row was loaded, dv[0] throws here. ParseDataInFile catches that exception and
            // returns null.
            DateTime startedTime = DateTime.Parse(dv[0]["DateTime"].ToString());
            DateTime endTime = DateTime.Parse(dv[dv.Count - 1]["DateTime"].ToString());
            TimeSpan diffDate = endTime.Subtract(startedTime);
            char[] delimitedChars = { ':' };

            // Builds "hours:mm:ss" from the whole total hours and the part of TimeSpan.ToString()
            // from the first ':' onward. For example, 2 days 3:15:00 prints as "2.03:15:00";
            // TotalHours is 51.25, which gives 51, so the result is "51:15:00".
            string duration = ((int)diffDate.TotalHours).ToString(CultureInfo.GetCultureInfo("en-us")) + diffDate.ToString().Substring(diffDate.ToString().IndexOfAny(delimitedChars));
            double sumHumidity = 0;
            double sumTemperature = 0;
            // Sums every loaded row for the averages. The sort order of dv has no effect on the
            // sums.
            for (k = 0; k < dv.Count; k++)
            {
                sumTemperature += Convert.ToDouble(dv[k]["Temperature"].ToString());
                sumHumidity += Convert.ToDouble(dv[k]["Humidity"].ToString());
            }
            avgTemp = (float)(sumTemperature / dv.Count);
            avgHumidity = (float)(sumHumidity / dv.Count);

            // The columns were typed as float, so the boxed values can be unboxed directly.
            maxTemp = (float)dvTemperature[dvTemperature.Count - 1]["Temperature"];
            minTemp = (float)dvTemperature[0]["Temperature"];

            maxHumidity = (float)dvHumdity[dvHumdity.Count - 1]["Humidity"];
            minHumidity = (float)dvHumdity[0]["Humidity"];

            // The order matches what OnFileNameChanged expects. Maximum and minimum temperature
            // are padded to one decimal, for example 25 becomes "25.0", and average temperature to
            // two decimals. Average humidity has one decimal, and maximum and minimum humidity use
            // the default float format.
            string[] dataParts ={
                                    startedTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")),
                                    duration,
                                    maxTemp.ToString("00.0", CultureInfo.GetCultureInfo("en-us")),
                                    minTemp.ToString("00.0", CultureInfo.GetCultureInfo("en-us")),
                                    avgTemp.ToString("00.00", CultureInfo.GetCultureInfo("en-us")),
                                    maxHumidity.ToString(CultureInfo.GetCultureInfo("en-us")),
                                    minHumidity.ToString(CultureInfo.GetCultureInfo("en-us")),
                                    avgHumidity.ToString("00.0", CultureInfo.GetCultureInfo("en-us"))
                                };
            return dataParts;
        }

        /// <summary>
        /// Returns true for the Celsius text it checks and false for "Fahrenheit". It also returns
        /// true when the key or the value is missing or holds any other text. Any exception while
        /// reading the registry gives false, which selects Fahrenheit.
        /// </summary>
        private bool CheckForCelsius()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser;
                string subkey = @"SOFTWARE\Lansano Electronics Ltd.\EL-USB-RT\Settings";
                RegistryKey subkeyObj = key.OpenSubKey(subkey);
                if (subkeyObj != null)
                {
                    object subkeyvalue = subkeyObj.GetValue("TempUnit");
                    // The value is already read into subkeyvalue before the key is closed, so the
                    // comparisons below still work.
                    subkeyObj.Close();
                    if (subkeyvalue != null)
                    {
                        if (subkeyvalue.Equals("Celcius"))
                        {
                            return true;
                        }
                        else if (subkeyvalue.Equals("Fahrenheit"))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the container if one was created, then lets the base class release its own
            // resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a panel that fills the 539×120 area and holds the Log, Temperature and Humidity
        /// group boxes at x 3, 189 and 367. The value labels start empty and auto-sized, and
        /// OnFileNameChanged fills them. Layout is suspended while the controls are set up and
        /// resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.gbxHumidity = new System.Windows.Forms.GroupBox();
            this.lblAverageHumidity = new System.Windows.Forms.Label();
            this.lblMinHumidity = new System.Windows.Forms.Label();
            this.lblMaxHumidity = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.gbxTemperature = new System.Windows.Forms.GroupBox();
            this.lblAverageTemp = new System.Windows.Forms.Label();
            this.lblMinTemp = new System.Windows.Forms.Label();
            this.lblMaxTemp = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.gbxLog = new System.Windows.Forms.GroupBox();
            this.lblDurationTime = new System.Windows.Forms.Label();
            this.lblStartedTime = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.gbxHumidity.SuspendLayout();
            this.gbxTemperature.SuspendLayout();
            this.gbxLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.gbxHumidity);
            this.panel1.Controls.Add(this.gbxTemperature);
            this.panel1.Controls.Add(this.gbxLog);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(539, 120);
            this.panel1.TabIndex = 1;
            // 
            // gbxHumidity
            // 
            this.gbxHumidity.Controls.Add(this.lblAverageHumidity);
            this.gbxHumidity.Controls.Add(this.lblMinHumidity);
            this.gbxHumidity.Controls.Add(this.lblMaxHumidity);
            this.gbxHumidity.Controls.Add(this.label8);
            this.gbxHumidity.Controls.Add(this.label7);
            this.gbxHumidity.Controls.Add(this.label6);
            this.gbxHumidity.Location = new System.Drawing.Point(367, 10);
            this.gbxHumidity.Name = "gbxHumidity";
            this.gbxHumidity.Size = new System.Drawing.Size(170, 100);
            this.gbxHumidity.TabIndex = 2;
            this.gbxHumidity.TabStop = false;
            this.gbxHumidity.Text = "Humidity (%rh)";
            // 
            // lblAverageHumidity
            // 
            this.lblAverageHumidity.AutoSize = true;
            this.lblAverageHumidity.Location = new System.Drawing.Point(87, 79);
            this.lblAverageHumidity.Name = "lblAverageHumidity";
            this.lblAverageHumidity.Size = new System.Drawing.Size(0, 13);
            this.lblAverageHumidity.TabIndex = 6;
            // 
            // lblMinHumidity
            // 
            this.lblMinHumidity.AutoSize = true;
            this.lblMinHumidity.Location = new System.Drawing.Point(87, 52);
            this.lblMinHumidity.Name = "lblMinHumidity";
            this.lblMinHumidity.Size = new System.Drawing.Size(0, 13);
            this.lblMinHumidity.TabIndex = 5;
            // 
            // lblMaxHumidity
            // 
            this.lblMaxHumidity.AutoSize = true;
            this.lblMaxHumidity.Location = new System.Drawing.Point(87, 25);
            this.lblMaxHumidity.Name = "lblMaxHumidity";
            this.lblMaxHumidity.Size = new System.Drawing.Size(0, 13);
            this.lblMaxHumidity.TabIndex = 4;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 79);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(50, 13);
            this.label8.TabIndex = 3;
            this.label8.Text = "Average:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 52);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(27, 13);
            this.label7.TabIndex = 2;
            this.label7.Text = "Min:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 25);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(30, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "Max:";
            // 
            // gbxTemperature
            // 
            this.gbxTemperature.Controls.Add(this.lblAverageTemp);
            this.gbxTemperature.Controls.Add(this.lblMinTemp);
            this.gbxTemperature.Controls.Add(this.lblMaxTemp);
            this.gbxTemperature.Controls.Add(this.label5);
            this.gbxTemperature.Controls.Add(this.label2);
            this.gbxTemperature.Controls.Add(this.label1);
            this.gbxTemperature.Location = new System.Drawing.Point(189, 10);
            this.gbxTemperature.Name = "gbxTemperature";
            this.gbxTemperature.Size = new System.Drawing.Size(172, 100);
            this.gbxTemperature.TabIndex = 1;
            this.gbxTemperature.TabStop = false;
            this.gbxTemperature.Text = "Temperature";
            // 
            // lblAverageTemp
            // 
            this.lblAverageTemp.AutoSize = true;
            this.lblAverageTemp.Location = new System.Drawing.Point(93, 79);
            this.lblAverageTemp.Name = "lblAverageTemp";
            this.lblAverageTemp.Size = new System.Drawing.Size(0, 13);
            this.lblAverageTemp.TabIndex = 5;
            // 
            // lblMinTemp
            // 
            this.lblMinTemp.AutoSize = true;
            this.lblMinTemp.Location = new System.Drawing.Point(93, 52);
            this.lblMinTemp.Name = "lblMinTemp";
            this.lblMinTemp.Size = new System.Drawing.Size(0, 13);
            this.lblMinTemp.TabIndex = 4;
            // 
            // lblMaxTemp
            // 
            this.lblMaxTemp.AutoSize = true;
            this.lblMaxTemp.Location = new System.Drawing.Point(93, 25);
            this.lblMaxTemp.Name = "lblMaxTemp";
            this.lblMaxTemp.Size = new System.Drawing.Size(0, 13);
            this.lblMaxTemp.TabIndex = 3;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 79);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(50, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Average:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(27, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Min:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Max:";
            // 
            // gbxLog
            // 
            this.gbxLog.Controls.Add(this.lblDurationTime);
            this.gbxLog.Controls.Add(this.lblStartedTime);
            this.gbxLog.Controls.Add(this.label4);
            this.gbxLog.Controls.Add(this.label3);
            this.gbxLog.Location = new System.Drawing.Point(3, 10);
            this.gbxLog.Name = "gbxLog";
            this.gbxLog.Size = new System.Drawing.Size(180, 100);
            this.gbxLog.TabIndex = 0;
            this.gbxLog.TabStop = false;
            this.gbxLog.Text = "Log";
            // 
            // lblDurationTime
            // 
            this.lblDurationTime.AutoSize = true;
            this.lblDurationTime.Location = new System.Drawing.Point(65, 52);
            this.lblDurationTime.Name = "lblDurationTime";
            this.lblDurationTime.Size = new System.Drawing.Size(0, 13);
            this.lblDurationTime.TabIndex = 4;
            // 
            // lblStartedTime
            // 
            this.lblStartedTime.AutoSize = true;
            this.lblStartedTime.Location = new System.Drawing.Point(65, 25);
            this.lblStartedTime.Name = "lblStartedTime";
            this.lblStartedTime.Size = new System.Drawing.Size(0, 13);
            this.lblStartedTime.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 52);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(50, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Duration:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 25);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(44, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Started:";
            // 
            // CustomizeOpenFileDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "CustomizeOpenFileDialog";
            this.Size = new System.Drawing.Size(539, 120);
            this.panel1.ResumeLayout(false);
            this.gbxHumidity.ResumeLayout(false);
            this.gbxHumidity.PerformLayout();
            this.gbxTemperature.ResumeLayout(false);
            this.gbxTemperature.PerformLayout();
            this.gbxLog.ResumeLayout(false);
            this.gbxLog.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
