// Stand-in for the camera SDK's C# wrapper ASCOM.QHYCCD.libqhyccd, which wraps a native Windows
// DLL and a USB camera. Here the cameras are simulated: one text file per camera in the folder
// "cameras" beside the program, or in the folder that QHYCCD_CAMERAS names. The file's name is
// the camera ID; each line "bank register value" sets a register at power-up ('#' starts a
// comment, numbers are decimal or 0x hex). Registers and flash live in memory; what the FPGA
// does on a strobe register is not simulated. Every call returns 0 on success.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ASCOM.QHYCCD
{
    /// <summary>
    /// One simulated camera: two register banks, the serial configuration flash and the MAX10
    /// on-chip flash, both erased (0xFF) until written.
    /// </summary>
    public class SimulatedCamera
    {
        public readonly byte[][] Registers = { new byte[256], new byte[256] };
        public readonly byte[] Flash = Erased(0x2000000 + 0x2000000);
        public readonly byte[] OnChipFlash = Erased(0x20000 * 4);
        public readonly Dictionary<ushort, byte> Cmos = new Dictionary<ushort, byte>();
        public readonly List<byte[]> Packets = new List<byte[]>();
        /// <summary>Every register write as {bank, register, value}, in order.</summary>
        public readonly List<int[]> Writes = new List<int[]>();

        public SimulatedCamera(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 3)
                    Registers[Number(words[0])][Number(words[1])] = (byte)Number(words[2]);
            }
        }

        static int Number(string word)
        {
            return word.StartsWith("0x") ? Convert.ToInt32(word.Substring(2), 16) : Convert.ToInt32(word);
        }

        static byte[] Erased(int size)
        {
            byte[] memory = new byte[size];
            for (int i = 0; i < size; i++) memory[i] = 0xFF;
            return memory;
        }
    }

    public static class libqhyccd
    {
        static readonly Dictionary<IntPtr, SimulatedCamera> open = new Dictionary<IntPtr, SimulatedCamera>();
        static int nextHandle = 1;

        static string[] CameraFiles()
        {
            string folder = Environment.GetEnvironmentVariable("QHYCCD_CAMERAS")
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cameras");
            return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
        }

        /// <summary>The simulated camera behind an open handle, or null.</summary>
        public static SimulatedCamera Camera(IntPtr handle)
        {
            SimulatedCamera camera;
            return open.TryGetValue(handle, out camera) ? camera : null;
        }

        public static uint InitQHYCCDResource()
        {
            return 0;
        }

        public static uint ReleaseQHYCCDResource()
        {
            open.Clear();
            return 0;
        }

        public static uint ScanQHYCCD()
        {
            return (uint)CameraFiles().Length;
        }

        public static uint GetQHYCCDId(int index, byte[] id)
        {
            string[] files = CameraFiles();
            if (index < 0 || index >= files.Length) return 1;
            byte[] name = Encoding.ASCII.GetBytes(Path.GetFileName(files[index]));
            if (name.Length > id.Length) return 1;
            Array.Copy(name, id, name.Length);
            return 0;
        }

        public static IntPtr OpenQHYCCD(byte[] id)
        {
            string name = Encoding.ASCII.GetString(id).TrimEnd('\0');
            string file = CameraFiles().FirstOrDefault(f => Path.GetFileName(f) == name);
            if (file == null) return IntPtr.Zero;
            IntPtr handle = new IntPtr(nextHandle++);
            open[handle] = new SimulatedCamera(file);
            return handle;
        }

        public static uint CloseQHYCCD(IntPtr handle)
        {
            return open.Remove(handle) ? 0u : 1u;
        }

        public static uint SetQHYCCDStreamMode(IntPtr handle, byte mode)
        {
            return Camera(handle) == null ? 1u : 0u;
        }

        public static uint C_QHYCCDVendRequestWrite(IntPtr handle, byte request, ushort value, ushort index, uint length, byte[] data)
        {
            SimulatedCamera camera = Camera(handle);
            if (camera == null) return 1;
            switch (request)
            {
                case 0xB9:
                case 0xBD:
                    int bank = request == 0xB9 ? 0 : 1;
                    camera.Registers[bank][index] = (byte)value;
                    camera.Writes.Add(new[] { bank, index, value & 0xFF });
                    return 0;
                case 0xB8: camera.Cmos[index] = data[0]; return 0;
                case 0xD1: camera.Packets.Add(data.Take((int)length).ToArray()); return 0;
                case 0xE0: Array.Copy(data, 0, camera.Flash, index * 65536 + value, length); return 0;
                case 0xE2: Array.Copy(data, 0, camera.OnChipFlash, (index * 65536 + value) * 4, length); return 0;
                default: return 1;
            }
        }

        public static uint C_QHYCCDVendRequestRead(IntPtr handle, byte request, ushort value, ushort index, uint length, byte[] data)
        {
            SimulatedCamera camera = Camera(handle);
            if (camera == null) return 1;
            switch (request)
            {
                case 0xBC: data[0] = camera.Registers[value][index]; return 0;
                case 0xE1: Array.Copy(camera.Flash, index * 65536 + value, data, 0, length); return 0;
                case 0xE3: Array.Copy(camera.OnChipFlash, (index * 65536 + value) * 4, data, 0, length); return 0;
                default: return 1;
            }
        }
    }
}
