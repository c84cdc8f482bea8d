using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ASCOM.QHYCCD;
using SdkDemo08;
using Xunit;

// One camera folder and one form at a time: the folder is a process-wide setting.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SdkDemo08.Tests
{
    /// <summary>
    /// Opens the real Form1 on its own STA thread against a folder of simulated cameras, fires the
    /// controls' own events and answers the modal message boxes and file dialogs from a timer.
    /// </summary>
    sealed class Driver
    {
        public static readonly string Shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cameras");
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public Form1 Form;
        public readonly List<string> Messages = new List<string>();
        public readonly Queue<string> Files = new Queue<string>();

        /// <summary>Runs body on a new STA thread with the form open and the camera folder set.</summary>
        public static void Run(string cameras, Action<Driver> body)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                Environment.SetEnvironmentVariable("QHYCCD_CAMERAS", cameras);
                var driver = new Driver();
                var answering = new System.Windows.Forms.Timer { Interval = 20 };
                answering.Tick += (s, e) => driver.Answer();
                try
                {
                    driver.Form = new Form1();
                    driver.Form.Show();
                    answering.Start();
                    body(driver);
                }
                catch (Exception e) { failure = e; }
                finally
                {
                    answering.Dispose();
                    driver.Form?.Close();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null) throw new Exception("failed on the form's thread", failure);
        }

        /// <summary>A new folder holding one camera file with the given register lines.</summary>
        public static string Cameras(string id, string lines)
        {
            string folder = Path.Combine(Path.GetTempPath(), "cameras-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, id), lines);
            return folder;
        }

        public static string TempFile(string extension, byte[] content = null)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            if (content != null) File.WriteAllBytes(path, content);
            return path;
        }

        public T Get<T>(string field) => (T)typeof(Form1).GetField(field, Private).GetValue(Form);

        public string Log => Get<RichTextBox>("richTextBox1").Text;

        public SimulatedCamera Camera => libqhyccd.Camera(Form1.camhandle);

        public byte Register(int bank, int register) => Camera.Registers[bank][register];

        /// <summary>The values written to one register, in order.</summary>
        public int[] Written(int bank, int register) =>
            Camera.Writes.Where(w => w[0] == bank && w[1] == register).Select(w => w[2]).ToArray();

        /// <summary>The addresses set in bank-0 registers first..last, high byte first, in order.</summary>
        public uint[] Addresses(int first, int last)
        {
            int width = last - first + 1;
            var bytes = Camera.Writes.Where(w => w[0] == 0 && w[1] >= first && w[1] <= last).Select(w => (uint)w[2]).ToArray();
            return Enumerable.Range(0, bytes.Length / width).Select(i => bytes.Skip(i * width).Take(width).Aggregate(0u, (a, b) => a << 8 | b)).ToArray();
        }

        public static byte[] Pattern(int length)
        {
            var bytes = new byte[length];
            for (int i = 0; i < length; i++) bytes[i] = (byte)(i * 7 + i / 251);
            return bytes;
        }

        public static byte Reverse(byte b)
        {
            int r = 0;
            for (int i = 0; i < 8; i++) r = r << 1 | (b >> i & 1);
            return (byte)r;
        }

        /// <summary>A .map file whose bytes 126-133 hold the image's last address in hex.</summary>
        public static string Map(uint last)
        {
            var text = new string(' ', 126) + last.ToString("X8") + "\n";
            return TempFile(".map", System.Text.Encoding.ASCII.GetBytes(text));
        }

        public static byte[] Slice(byte[] bytes, long start, int length)
        {
            var slice = new byte[length];
            Array.Copy(bytes, start, slice, 0, length);
            return slice;
        }

        /// <summary>Raises the control's Click event, as a mouse click does.</summary>
        public void Click(string control)
        {
            typeof(Control).GetMethod("OnClick", Private).Invoke(Get<Control>(control), new object[] { EventArgs.Empty });
        }

        /// <summary>Scans, then chooses the camera at index in the combo box.</summary>
        public void Connect(int index = 0)
        {
            Click("Connection");
            Get<ComboBox>("comboBox2").SelectedIndex = index;
        }

        void Answer()
        {
            foreach (Form open in Application.OpenForms)
            {
                if (open == Form || !open.Visible) continue;
                if (open.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add((string)open.GetType().GetField("msgbox_text", Private).GetValue(open));
                    open.DialogResult = DialogResult.OK;
                }
                else
                {
                    // A file dialog: type the next queued path as its file name and accept; cancel
                    // when none is queued.
                    if (Files.Count == 0) { ((Button)open.CancelButton).PerformClick(); return; }
                    foreach (Control control in All(open))
                        if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
                            control.Text = Files.Dequeue();
                    ((Button)open.AcceptButton).PerformClick();
                }
                return;
            }
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in All(child)) yield return grandchild;
            }
        }
    }
}
