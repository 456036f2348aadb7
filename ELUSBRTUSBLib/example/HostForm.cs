using System;
using System.Threading;
using System.Windows.Forms;
using EL_USB_RT_USBLib;

/// <summary>
/// A host form for USBHidComponent: it registers its handle, forwards every window message to
/// ProcessMessages, shows whether the logger is connected, and while it is, reads the logger off
/// the UI thread and shows the latest temperature and humidity.
/// </summary>
class HostForm : Form
{
    private USBHidComponent usbHidComponent = new USBHidComponent();
    private Label lblStatus = new Label { Text = "Disconnected", Left = 10, Top = 10, Width = 260 };
    private Label lblTemperature = new Label { Text = "Temperature:", Left = 10, Top = 40, Width = 260 };
    private Label lblHumidity = new Label { Text = "Humidity:", Left = 10, Top = 70, Width = 260 };

    /// <summary>
    /// Counts connections and disconnections; a reading thread stops once it changes.
    /// </summary>
    private volatile int connection = 0;

    public HostForm()
    {
        Text = "Logger";
        Controls.AddRange(new Control[] { lblStatus, lblTemperature, lblHumidity });
        usbHidComponent.OnELUSBRTDeviceConnected += (sender, e) =>
        {
            lblStatus.Text = "Connected";
            StartReading(++connection);
        };
        usbHidComponent.OnELUSBRTDeviceDisconnected += (sender, e) =>
        {
            lblStatus.Text = "Disconnected";
            connection++;
        };
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        usbHidComponent.RegisterWindowsHandle(Handle);
    }

    protected override void WndProc(ref Message m)
    {
        usbHidComponent.ProcessMessages(ref m);
        base.WndProc(ref m);
    }

    private void StartReading(int current)
    {
        Thread reader = new Thread(() =>
        {
            // Values no report can give, so that a label changes only once its report arrived.
            double temperature = double.NaN;
            byte humidity = byte.MaxValue;
            while (connection == current)
            {
                usbHidComponent.GetDataFromDevice(ref temperature, ref humidity);
                double shownTemperature = temperature;
                byte shownHumidity = humidity;
                BeginInvoke((MethodInvoker)delegate
                {
                    if (!double.IsNaN(shownTemperature))
                    {
                        lblTemperature.Text = "Temperature: " + shownTemperature.ToString("0.0") + " \u00B0C";
                    }
                    if (shownHumidity != byte.MaxValue)
                    {
                        lblHumidity.Text = "Humidity: " + shownHumidity + " %rh";
                    }
                });
                Thread.Sleep(50);
            }
        });
        reader.IsBackground = true;
        reader.Start();
    }

    [STAThread]
    static void Main()
    {
        Application.Run(new HostForm());
    }
}
