/*
 * Tests how USBHidComponent connects, decodes reports and queues them, with the logger as a named
 * pipe made by mkfifo; deleting the file unplugs it. A form that is never shown passes its window
 * messages to ProcessMessages, and PumpUntil pumps them so arrival and removal notices reach the
 * component. Send writes a report into the pipe. Within runs the blocking reads with a time limit,
 * and OpenHandles checks through /proc/self/fd how often the component holds the device open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EL_USB_RT_USBLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs USBHidComponent over the stand-in in stubs/, where the logger is a FIFO in the folder
    /// named by HIDSTUB_DEVICE_DIR.
    /// </summary>
    public class USBHidComponentTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "usb-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string device;
        private readonly HostForm host = new HostForm();
        /// <summary>
        /// Event counters that each test compares with the expected totals after a plug or unplug.
        /// </summary>
        private int connected = 0;
        private int disconnected = 0;

        [DllImport("libc")]
        private static extern int mkfifo(string path, uint mode);

        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

        private class HostForm : Form
        {
            /// <summary>
            /// The form owns the component; Dispose disposes the component before the form and
            /// deletes the folder last.
            /// </summary>
            public readonly USBHidComponent Usb = new USBHidComponent();

            protected override void WndProc(ref Message m)
            {
                Usb.ProcessMessages(ref m);
                base.WndProc(ref m);
            }
        }

        public USBHidComponentTests()
        {
            Directory.CreateDirectory(folder);
            // Set before any device search, so the component looks for the logger in this test's
            // folder.
            Environment.SetEnvironmentVariable("HIDSTUB_DEVICE_DIR", folder);
            device = Path.Combine(folder, "hid#vid_1781&pid_0ec4#1");
            host.Usb.OnELUSBRTDeviceConnected += (sender, e) => connected++;
            host.Usb.OnELUSBRTDeviceDisconnected += (sender, e) => disconnected++;
        }

        public void Dispose()
        {
            host.Usb.Dispose();
            host.Dispose();
            Directory.Delete(folder, true);
        }

        private void Plug()
        {
            // Convert.ToUInt32 with base 8 turns "644" into the octal permission bits. mkfifo
            // returns 0 on success.
            Assert.Equal(0, mkfifo(device, Convert.ToUInt32("644", 8)));
        }

        private void PlugAndRegister()
        {
            Plug();
            // Registering makes the component search at once, so the connected count is already 1
            // without pumping messages.
            host.Usb.RegisterWindowsHandle(host.Handle);
            Assert.Equal(1, connected);
        }

        private void Send(params byte[] report)
        {
            // The component has the pipe open for reading, so this open can complete. Each report
            // is written and then closed on its own.
            using (FileStream fifo = new FileStream(device, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                fifo.Write(report, 0, report.Length);
            }
        }

        /// <summary>
        /// Counts this process's open files on the device, deleted or not.
        /// </summary>
        private int OpenHandles()
        {
            byte[] target = new byte[4096];
            // readlink returns -1 on failure, which Math.Max turns into an empty string. A deleted
            // file's target still starts with the device path, so it is still counted.
            return Directory.GetFiles("/proc/self/fd").Count(fd => Encoding.UTF8.GetString(target, 0, Math.Max(0, readlink(fd, target, target.Length))).StartsWith(device));
        }

        /// <summary>
        /// Pumps the host form's messages until the condition holds or five seconds pass.
        /// </summary>
        private static void PumpUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 5000)
            {
                // DoEvents hands queued messages to the host form's WndProc and from there to the
                // component.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The component's reads block until a report arrives, so they run on a thread of their
        /// own, with a time limit.
        /// </summary>
        private static T Within<T>(Func<T> read)
        {
            T result = default(T);
            // A background thread, so a read that never returns cannot keep the process alive. The
            // result is read only after a successful Join.
            Thread reader = new Thread(() => result = read()) { IsBackground = true };
            reader.Start();
            Assert.True(reader.Join(5000), "no report was read");
            return result;
        }

        [Fact]
        public void PlugAndUnplugRaiseConnectedAndDisconnected()
        {
            PlugAndRegister();
            // Another HID device's arrival searches again; the logger stays open once.
            host.Usb.CheckForELUSBRTDevice();
            Assert.Equal(1, OpenHandles());
            Assert.Equal(1, connected);

            // The unplug. Pumping lets the removal notice reach the component, which then closes
            // its handle.
            File.Delete(device);
            PumpUntil(() => disconnected == 1);
            Assert.Equal(1, disconnected);
            Assert.Equal(0, OpenHandles());

            // After registration, a new arrival is noticed with no further RegisterWindowsHandle
            // call.
            Plug();
            PumpUntil(() => connected == 2);
            Assert.Equal(2, connected);
            Assert.Equal(1, disconnected);
        }

        [Fact]
        public void DeviceThatCannotBeOpenedIsNotConnected()
        {
            Plug();
            // Another program holds the logger open with no sharing.
            using (new FileStream(device, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                host.Usb.RegisterWindowsHandle(host.Handle);
            }
            // The open failed, so no Connected event is raised.
            Assert.Equal(0, connected);
        }

        [Fact]
        public void ReportsAreDecodedByType()
        {
            PlugAndRegister();
            double temp = 0;
            // Starts at 10, so it shows which reports leave humidity unchanged.
            byte humidity = 10;

            // The device's queue exists from its first report on; until then a read returns at once.
            Send(0x03, 0x4C, 0x09);
            temp = Within(() =>
            {
                double read = 0;
                while (read == 0)
                {
                    host.Usb.GetDataFromDevice(ref read, ref humidity);
                }
                return read;
            });
            // A type 0x03 report set the temperature and left humidity at 10.
            Assert.Equal(38.0, temp);
            Assert.Equal(10, humidity);

            // A type 0x01 report changes neither value.
            Send(0x01, 0x4C, 0x09);
            Within(() => { host.Usb.GetDataFromDevice(ref temp, ref humidity); return 0; });
            Assert.Equal(38.0, temp);
            Assert.Equal(10, humidity);

            // A type 0x02 report changes only the humidity.
            Send(0x02, 0x90, 0x00);
            Within(() => { host.Usb.GetDataFromDevice(ref temp, ref humidity); return 0; });
            Assert.Equal(38.0, temp);
            Assert.Equal(72, humidity);
        }

        [Fact]
        public void RawReportsAreQueuedUntilRemoved()
        {
            PlugAndRegister();
            Send(0x03, 0x4C, 0x09);
            byte[] first = Within(() =>
            {
                byte[] read = null;
                // Stays null until the first report is queued, like the read loop in the test
                // above.
                while (read == null)
                {
                    read = host.Usb.GetRawDataFromDevice();
                }
                return read;
            });
            Assert.Equal(new byte[] { 0x03, 0x4C, 0x09 }, first);

            Send(0x02, 0x90, 0x00);
            Send(0x03, 0x10, 0x09);
            // The wait lets both reports reach the queue before RemoveQueueData empties it, so the
            // next raw read returns only the report sent afterwards.
            Thread.Sleep(500);
            host.Usb.RemoveQueueData();
            Send(0x02, 0x20, 0x00);
            Thread.Sleep(500);
            Assert.Equal(new byte[] { 0x02, 0x20, 0x00 }, Within(() => host.Usb.GetRawDataFromDevice()));
        }
    }
}
