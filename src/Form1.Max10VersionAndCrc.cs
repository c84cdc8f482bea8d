/*
 * Form event handlers for camera firmware and board maintenance. They write a 143360-byte image to
 * on-chip flash, boot the board from its factory or user image, and read the board's version,
 * board type and temperature registers. Several flash-dump, CRC and debug tools sit alongside.
 * Each flash write follows the same order: read the whole file first, reset with resetOCF(0) and
 * resetOCF(1), send the unlock and erase OCFCommand calls, write 64-byte blocks with
 * writeOnChipFlash_VendE2, then send the final lock command. The board_tp and sid fields are set
 * on connect or by RdFpgaVersion, and the boot, upgrade and diagnostic buttons branch on them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
namespace SdkDemo08
{
	public partial class Form1 : System.Windows.Forms.Form
	{ 
        /// <summary>
        /// Writes a .BJN image to the address range 44032..79871. The range holds (79871 - 44032 +
        /// 1) / 16 = 2240 blocks of 64 bytes, which is 143360 bytes, exactly the size of datain.
        /// Unlike the other writers, this one sends no erase step (mode 3 and 4 commands) before
        /// writing. It also echoes each block's address and first bytes to richTextBox1.
        /// </summary>
        private void button202_Click(object sender, EventArgs e)
        {
            uint len;
            uint BeginPage1 = 44032;
            uint EndPage1 = 79871;
            byte[] data = new byte[64];
            byte[] datain = new byte[143360];
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "MAX10用户映像|*.BJN";
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.FilterIndex = 1;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string m_strfilename = openFileDialog1.FileName;

                // 下面这些代码负责读文件，写入Flash的操作
                using BinaryReader inPutFile = new BinaryReader(new FileStream(m_strfilename, FileMode.Open));
                // Exactly 143360 bytes are read, and any bytes beyond that are ignored. A shorter
                // file makes ReadByte throw EndOfStreamException. Because that happens before
                // resetOCF or any OCFCommand runs, a short file leaves the flash untouched.
                for (int i = 0; i < 143360; i++)
                {
                    datain[i] = inPutFile.ReadByte();
                }
                inPutFile.Close(); //关闭流
                resetOCF(0);
                resetOCF(1);
                System.Threading.Thread.Sleep(100);//等待平稳

                // Each command is followed by a one-second sleep before the next, so the previous
                // one can complete. No status is read back between steps.
                OCFCommand(0, 0, 0, 0, 0, 0, 0);
                System.Threading.Thread.Sleep(1000);//
                OCFCommand(0, 5, 0, 0, 0, 0, 0);
                System.Threading.Thread.Sleep(1000);//

                len = 0;
                progressBar1.Maximum = (int)EndPage1;
                progressBar1.Minimum = (int)BeginPage1;
                progressBar1.Value = progressBar1.Minimum;
                richTextBox1.Clear();
                // k steps by 16 per 64-byte block while len steps by 64, so len always equals (k -
                // BeginPage1) * 4. The last block starts at 44032 + 2239 * 16 = 79856, which is
                // still within EndPage1.
                for (uint k = BeginPage1; k < EndPage1 + 1; k += 16)
                {
                    Array.Copy(datain, len, data, 0, 64);
                    writeOnChipFlash_VendE2(k, data);//写使用FLASH 512bit
                    len += 64;
                    // Only the first 16 of the 64 bytes are printed for each block. ToString("X")
                    // does not pad, so 0x0A prints as "A".
                    richTextBox1.AppendText(Environment.NewLine);
                    richTextBox1.AppendText("sectorStartAddress:" + k.ToString("X"));
                    richTextBox1.AppendText(Environment.NewLine);
                    for (uint j = 0; j < 16; j++)
                    {
                        richTextBox1.AppendText(data[j].ToString("X") + " ");
                    }
                    progressBar1.Value = (int)k;
                    // DoEvents lets the progress bar and text box repaint during the long
                    // synchronous loop, which otherwise blocks the UI thread.
                    Application.DoEvents();
                }
                // The progress bar range is restored to 0..100 so other code that uses percentages
                // finds the range it expects.
                progressBar1.Minimum = 0;
                progressBar1.Maximum = 100;
                //更新MAX10后，
                OCFCommand(0, 0, 1, 1, 1, 1, 1);//LOCK
            }
        }

        /// <summary>
        /// Writes a .BJN image to the range 8192..44031. That is again (44031 - 8192 + 1) / 16 =
        /// 2240 blocks, or 143360 bytes. It is the same range and command order that
        /// button300_Click uses, minus the version checks and logging.
        /// </summary>
        private void button203_Click(object sender, EventArgs e)
        {
            uint len;
            uint BeginPage1 = 1024 * 8;
            uint EndPage1 = 44031;
            byte[] data = new byte[64];
            byte[] datain = new byte[143360];
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "MAX10用户映像|*.BJN";
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.FilterIndex = 1;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string m_strfilename = openFileDialog1.FileName;
                //下面这些代码负责读文件，写入Flash的操作
                using BinaryReader inPutFile = new BinaryReader(new FileStream(m_strfilename, FileMode.Open));
                for (int i = 0; i < 143360; i++)
                {
                    datain[i] = inPutFile.ReadByte();
                }
                inPutFile.Close(); //关闭流
                resetOCF(0);
                resetOCF(1);
                System.Threading.Thread.Sleep(300);//等待平稳
                // The three commands run in a fixed order, each followed by a one-second wait, and
                // all before the first block is written. The two that follow are labelled erase
                // and wait in button300_Click.
                OCFCommand(0, 0, 1, 1, 0, 0, 1);
                System.Threading.Thread.Sleep(1000);//
                OCFCommand(0, 3, 1, 1, 0, 0, 1);
                System.Threading.Thread.Sleep(1000);//
                OCFCommand(0, 4, 1, 1, 0, 0, 1);
                System.Threading.Thread.Sleep(1000);//
                len = 0;
                progressBar1.Maximum = (int)EndPage1;
                progressBar1.Minimum = (int)BeginPage1;
                progressBar1.Value = progressBar1.Minimum;
                for (uint k = BeginPage1; k < EndPage1 + 1; k += 16)
                {
                    Array.Copy(datain, len, data, 0, 64);
                    writeOnChipFlash_VendE2(k, data);//写使用FLASH
                    len += 64;
                    progressBar1.Value = (int)k;
                    Application.DoEvents();
                }
                progressBar1.Minimum = 0;
                progressBar1.Maximum = 100;
                OCFCommand(0, 0, 1, 1, 1, 1, 1);//LOCK
            }
        }

        private void button16_Click_2(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A guided user-image upgrade. It confirms the update module responds, reboots the board,
        /// and shows the running version. It then writes the chosen .rpd file to 8192..44031, locks
        /// the flash, reboots, and prints the new version next to the file name so the user can
        /// compare them.
        /// </summary>
        private void button300_Click(object sender, EventArgs e)
        {
            richTextBox1.Clear();
            richTextBox1.AppendText("reset the remote update module");
            richTextBox1.AppendText(System.Environment.NewLine);
            resetOCF(0);
            resetOCF(1);

            //直接从MAX10里读版本。检验支持
            richTextBox1.AppendText("check if this camera support MAX10 remote update module");
            richTextBox1.AppendText(System.Environment.NewLine);
            // Only the exact register value 0x3fffffff counts as a supported module. Any other
            // value returns before a file is chosen or flash is touched.
            if (this.readOCF_registerValue(1) == 0x3fffffff)
            {
                richTextBox1.AppendText("Found MAX10 remote update module. This camera can be upgraded");
                richTextBox1.AppendText(System.Environment.NewLine);
            }
            else
            {
                richTextBox1.AppendText("No Found MAX10 remote update module. This camera can't be upgraded");
                richTextBox1.AppendText(System.Environment.NewLine);
                return;
            }
            //先用目前正常运转的程序重启动一下MAX10
            this.selectDualConfigImage(1);//select factory image
            System.Threading.Thread.Sleep(100);//等待平稳
            richTextBox1.AppendText("use the user firmware inside the camera to boot the max10");
            richTextBox1.AppendText(System.Environment.NewLine);
            Application.DoEvents();
            this.dualConfig_reconfig();
            System.Threading.Thread.Sleep(1000);//等待平稳


            // These locals shadow the year, month, day and subversion1 fields, so the values
            // stored by RdFpgaVersion stay as they were.
            ushort year = this.readFPGA2(200);
            ushort month = this.readFPGA2(201);
            ushort day = this.readFPGA2(202);
            ushort subversion1 = this.readFPGA2(203);
            richTextBox1.AppendText("The current user firmware version in this camera:   " + year.ToString() + "-" + month.ToString() + "-" + day.ToString() + "-" + subversion1.ToString());
            richTextBox1.AppendText(System.Environment.NewLine);
            richTextBox1.AppendText("Now please select the MAX10 firmware files *.rpd (or xxxxxx_cfm1_auto.rpd) from disk ");
            richTextBox1.AppendText(System.Environment.NewLine);
            Application.DoEvents();
            System.Threading.Thread.Sleep(500);//等待平稳

            uint len;
            uint BeginPage1 = 1024 * 8;
            uint EndPage1 = 44031;
            byte[] data = new byte[64];
            byte[] datain = new byte[143360];
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "MAX10用户映像|*rpd";
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.FilterIndex = 1;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string m_strfilename = openFileDialog1.FileName;
                //下面这些代码负责读文件，写入Flash的操作
                using BinaryReader inPutFile = new BinaryReader(new FileStream(m_strfilename, FileMode.Open));
                // The comparison ignores case, so ".rpd" and ".RPD" pass each byte through
                // HToLConvert; other files are copied unchanged.
                if (Path.GetExtension(m_strfilename).ToLowerInvariant() == ".rpd")
                {
                    for (int i = 0; i < 143360; i++)
                    {
                        // The file is read as a full 143360-byte block in either branch. A shorter
                        // file throws here, before the reset and unlock steps below.
                        char temp = (char)inPutFile.ReadByte();
                        datain[i] = (byte)HToLConvert(temp);
                    }
                }
                else
                {
                    for (int i = 0; i < 143360; i++)
                    {
                        datain[i] = inPutFile.ReadByte();
                    }
                }

                inPutFile.Close(); //关闭流
                resetOCF(0);
                resetOCF(1);
                System.Threading.Thread.Sleep(300);//等待平稳

                richTextBox1.AppendText("Unlock the write protection of the user fireware area");
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                OCFCommand(0, 0, 1, 1, 0, 0, 1);//CMD:C0 OPEN CMD:03
                System.Threading.Thread.Sleep(1000);//

                richTextBox1.AppendText("Erase the user firmware area");
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                OCFCommand(0, 3, 1, 1, 0, 0, 1);//CMD:05 ERASE BLOCK CMD:03
                System.Threading.Thread.Sleep(1000);//
                OCFCommand(0, 4, 1, 1, 0, 0, 1);//CMD:C0 WAIT CMD:03
                System.Threading.Thread.Sleep(1000);//

                richTextBox1.AppendText("Erase done.");
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                richTextBox1.AppendText("Now Begin to write the firmware to camera");
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                len = 0;
                progressBar1.Maximum = (int)EndPage1;
                progressBar1.Minimum = (int)BeginPage1;
                progressBar1.Value = progressBar1.Minimum;
                for (uint k = BeginPage1; k < EndPage1 + 1; k += 16)
                {
                    Array.Copy(datain, len, data, 0, 64);
                    writeOnChipFlash_VendE2(k, data);//写使用FLASH
                    len += 64;
                    // Traces the percentage: the last block has k = 44016, so (35824 * 100) /
                    // 35839 = 99 by integer division. This is why "100%" is set explicitly after
                    // the loop. k never goes below BeginPage1, so the unsigned subtraction cannot
                    // wrap.
                    label1.Text = (((k - BeginPage1) * 100) / (EndPage1 - BeginPage1)).ToString() + "%";
                    progressBar1.Value = (int)k;
                    Application.DoEvents();
                }
                progressBar1.Minimum = 0;
                progressBar1.Maximum = 100;
                label1.Text = "100%";
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("Finished firware write");
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                richTextBox1.AppendText("Lock the write protect");
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                // The lock is sent before the reboot, so the flash is protected again before the
                // board restarts from it.
                OCFCommand(0, 0, 1, 1, 1, 1, 1);//CMD:C0 CLOSE
                this.selectDualConfigImage(1);//select factory image
                System.Threading.Thread.Sleep(100);//等待平稳
                richTextBox1.AppendText("Now we select the new firmware area and boot hardware from this area");
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                this.dualConfig_reconfig();
                System.Threading.Thread.Sleep(2000);//等待平稳
                richTextBox1.AppendText("read the current MAX10 hardware version ");
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                // These assignments reuse the locals declared before the upgrade, overwriting the
                // pre-upgrade version that was already printed.
                year = this.readFPGA2(200);
                month = this.readFPGA2(201);
                day = this.readFPGA2(202);
                subversion1 = this.readFPGA2(203);
                richTextBox1.AppendText("The firmware filename is");
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText(m_strfilename);
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                System.Threading.Thread.Sleep(1000);//等待平稳
                richTextBox1.AppendText("The firmware version read from hardware is");
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText(year.ToString() + "-" + month.ToString() + "-" + day.ToString() + "-" + subversion1.ToString());
                richTextBox1.AppendText(System.Environment.NewLine);
                Application.DoEvents();
                System.Threading.Thread.Sleep(1000);//等待平稳
                richTextBox1.AppendText("please compare if the date in filename the same with the date read from hardware. if they are same it shows the upgrade successed");
            }

        }
        //read version
        private void RdFpgaVersion()
        {
            year = this.readFPGA(200);
            month = this.readFPGA(201);
            day = this.readFPGA(202);
            subversion1 = this.readFPGA(203);
            subversion2 = this.readFPGA(207);
            board_tp = this.readFPGA(204);
            // Registers 208 (low byte) and 209 (high byte) form a 16-bit raw value, which is
            // scaled by 693/1024 and offset by 265 in integer arithmetic. Example: 208 = 0x00 and
            // 209 = 0x02 gives raw 512, then 512 * 693 / 1024 = 346, and 346 - 265 = 81.
            this.fpga_temp = (ushort)(((this.readFPGA(208) + this.readFPGA(209) * 256)) * 693 / 1024 - 265);

            richTextBox1.AppendText(System.Environment.NewLine);
            richTextBox1.AppendText("Transmission board data : " + year.ToString() + "-" + month.ToString() + "-" + day.ToString() + "\r\n");
            richTextBox1.AppendText("Transmission board version : " + subversion1.ToString() + "-" + subversion2.ToString() + "\r\n");
            richTextBox1.AppendText("Transmission board board type  : " + board_tp.ToString() + "\r\n");
            // The temperature is printed only for board type 2 and only when the raw value is
            // non-zero.
            if (board_tp == 2 && (this.readFPGA(208) + this.readFPGA(209) * 256) > 0)
                richTextBox1.AppendText("Transmission board temperature   : " + this.fpga_temp.ToString() + "\r\n");
            // Masking with ~0x3F keeps the bits above the low six. A value whose remaining bits
            // equal exactly 0x80 means user image: 0x85 masks to 0x80 and reports user, while 0xC5
            // masks to 0xC0 and reports factory.
            if ((subversion1 & ~0x3F) == 0x80) richTextBox1.AppendText("The camera was boot on the user firmware image mode");
            else richTextBox1.AppendText("The camera was boot on the factory firmware image mode");
            richTextBox1.AppendText(System.Environment.NewLine);
        }

        private void button16_Click_3(object sender, EventArgs e)
        {
            RdFpgaVersion();
        }

        /// <summary>
        /// Reads the same four version registers as button300_Click and shows them as the button's
        /// own caption. It uses locals, so the fields set by RdFpgaVersion are unchanged.
        /// </summary>
        private void button17_Click(object sender, EventArgs e)
        {
            ushort year = this.readFPGA2(200);
            ushort month = this.readFPGA2(201);
            ushort day = this.readFPGA2(202);
            ushort subversion1 = this.readFPGA2(203);
            button17.Text = year.ToString() + "-" + month.ToString() + "-" + day.ToString() + "-" + subversion1.ToString();
        }

        /// <summary>
        /// Test fill of EPCS flash. It erases at 512 * 65536 = 0x2000000, then writes 64-byte
        /// blocks from there up to just below 0x2000000 + 65535, which is 1024 blocks. label58 and
        /// label59 show the start and end times so the duration can be read off.
        /// </summary>
        private void button18_Click_1(object sender, EventArgs e)
        {
            byte[] data = new byte[64];
            DateTime currentTime = DateTime.Now;
            label58.Text = currentTime.ToString("T");
            uint endpage = 512;
            uint page = endpage * 65536;

            this.EraseEPCS(page);
            System.Threading.Thread.Sleep(100);//等待平稳
            // The descending pattern 63..0 is filled once. Inside the loop only bytes 0 to 5 are
            // rewritten, so bytes 6..63 keep the values 57..0 in every block.
            for (int i = 0; i < 64; i++) data[i] = (byte)(63 - i);
            { while (page < endpage * 65536 + 65535) { data[0] = this.MSB3(page); data[1] = this.MSB2(page); data[2] = this.MSB1(page); data[3] = this.MSB0(page); data[4] = 0; data[5] = 0; this.writeEPCS_VendE0(page, data); page += 64; } }
            currentTime = DateTime.Now;
            label59.Text = currentTime.ToString("T");
        }

        /// <summary>
        /// Converts a .rpd file to a .crpd file. It drops the first 32 bytes and keeps the next
        /// EndAddressPage0 bytes. GetUserFactoryEndAddress is called first, before EndAddressPage0
        /// is used as the length.
        /// </summary>
        private void button19_Click_1(object sender, EventArgs e)
        {
            richTextBox1.AppendText("please select user .map to get the end address.");
            this.GetUserFactoryEndAddress();
            byte[] data = new byte[64];
            byte[] datain = new byte[16777216 * 2];
            char temp;
            uint i;
            string filename;
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.InitialDirectory = System.Environment.CurrentDirectory;
            openFileDialog1.Filter = "FPGA User Image|*.rpd";
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.FilterIndex = 1;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filename = openFileDialog1.FileName;
                using BinaryReader indata = new BinaryReader(new FileStream(filename, FileMode.Open));
                // The loop reads EndAddressPage0 + 32 bytes and stores byte i at i - 32, so output
                // index 0 is file byte 32. The file must hold at least that many bytes or ReadByte
                // throws. EndAddressPage0 must also fit within the 32 MiB datain buffer.
                for (i = 0; i < this.EndAddressPage0 + 32; i++)
                {
                    temp = (char)indata.ReadByte();
                    if (i >= 32) datain[i - 32] =(byte) temp;
                }
                indata.Close();
            }
            else return;

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "FPGA用户映像|*.crpd";
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.FilterIndex = 1;
            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filename = saveFileDialog1.FileName;
                progressBar1.Value = 0;
                BinaryWriter outdata;
                outdata = new BinaryWriter(new FileStream(filename, FileMode.Create));
                for (i = 0; i < this.EndAddressPage0; i++)
                {
                    outdata.Write(datain[i]);
                }
                outdata.Close();
            }
        }

        /// <summary>
        /// Board type 4 uses T35_jumpImage(0) and every other type uses
        /// remoteUpdate_jumpFactoryImage. board_tp is whatever value was last read on connect or by
        /// RdFpgaVersion. After a 900 ms pause the version is re-read, and RdFpgaVersion's mode
        /// line shows which image the board is now running.
        /// </summary>
        private void button20_Click(object sender, EventArgs e)
        {
            if (this.board_tp == 4)
            {
                this.T35_jumpImage(0);//t35 boot from factory
            }
            else
            {
                this.remoteUpdate_jumpFactoryImage();
            }
            System.Threading.Thread.Sleep(900);
            this.RdFpgaVersion();
        }

        /// <summary>
        /// This mirrors button20_Click but targets the user image: T35_jumpImage(1) for board type
        /// 4, remoteUpdate_jumpUserImage otherwise.
        /// </summary>
        private void button21_Click(object sender, EventArgs e)
        {
            if (this.board_tp == 4)
            {
                this.T35_jumpImage(1);//t35 boot from user
            }
            else
            {
                this.remoteUpdate_jumpUserImage();
            }
            System.Threading.Thread.Sleep(900);
            this.RdFpgaVersion();
        }

        private void button245_Click(object sender, EventArgs e)
        {
            richTextBox1.Clear();
        }

        /// <summary>
        /// Reverses the bit order of a 32-bit word, moving bit i to bit 31 - i. For example,
        /// 0x00000001 becomes 0x80000000. The CRC routines below use these helpers to convert
        /// between MSB-first and LSB-first bit order.
        /// </summary>
        private uint reverse32(uint data)
        {
            byte i;
            uint temp = 0;
            for (i = 0; i < 32; i++)
                temp |= ((data >> i) & 1) << (31 - i);
            return temp;
        }

        /// <summary>
        /// Reverses the bit order of a 16-bit value: 0x0001 becomes 0x8000 and 0x00FF becomes
        /// 0xFF00.
        /// </summary>
        private ushort reverse16(ushort data)
        {
            byte i;
            ushort temp = 0;
            for (i = 0; i < 16; i++)
                temp |=(ushort)(((data >> i) & 1) << (15 - i));
            return temp;
        }

        /// <summary>
        /// Reverses the bit order of a byte: 0x01 becomes 0x80 and 0x0F becomes 0xF0.
        /// </summary>
        private byte reverse8(byte data)
        {
            byte i;
            byte temp = 0;
            for (i = 0; i < 8; i++)
                temp |=(byte)(((data >> i) & 1) << (7 - i));
            return temp;
        }

        /// <summary>
        /// Computes an 8-bit CRC with initial value 0xFF and no final XOR. The loop shifts right
        /// using the reflected polynomial on reflected input bytes, and the result is reflected
        /// back at the end. That makes it equal to an MSB-first CRC with poly in normal form and no
        /// data reflection. The first len entries of p_data are used, so len above the array length
        /// throws. With len = 0 the result is 0xFF. The value is also logged to richTextBox1.
        /// </summary>
        private byte calc_crc8_8(byte[] p_data, UInt16 len, byte poly)
        {
            byte poly_temp, crc_temp;
            byte crc_value = 0xFF;
            poly_temp = reverse8(poly);
            for (UInt16 i = 0; i < len; i++)
            {
                crc_temp = reverse8(p_data[i]);
                crc_value ^= crc_temp;
                for (byte j = 0; j < 8; j++)
                {
                    if ((crc_value & 0x01) == 1)
                        crc_value = (byte)((crc_value >> 1) ^ poly_temp);
                    else
                    {
                        crc_value >>= 1;
                    }
                }
            }
            crc_value = reverse8(crc_value);
            richTextBox1.AppendText("The crc8_value is :" + crc_value.ToString("X") + "\r\n");
            return crc_value;
        }

        private ushort calc_crc8_16(byte[] p_data, UInt16 len, ushort poly)
        {
            // This is a 16-bit CRC fed byte by byte, with initial value 0xFFFF and no final XOR.
            // Each reflected byte is XORed into the low 8 bits, which in the reflected register
            // corresponds to the top byte of an MSB-first CRC. The result therefore matches an
            // MSB-first 16-bit CRC with poly given in normal form.
            ushort poly_temp = reverse16(poly);
            byte crc_temp;
            ushort crc_value = 0xFFFF;
            for (UInt16 i = 0; i < len; i++)
            {
                crc_temp = reverse8(p_data[i]);
                crc_value ^= crc_temp;
                for (byte j = 0; j < 8; j++)
                {
                    if ((crc_value & 0x01) == 1)
                        crc_value = (ushort)((crc_value >> 1) ^ poly_temp);
                    else
                    {
                        crc_value >>= 1;
                    }
                }
            }
            crc_value = reverse16(crc_value);
            richTextBox1.AppendText("The crc_value is :" + crc_value.ToString("X") + "\r\n");
            return crc_value;
        }

        /// <summary>
        /// This variant consumes 16-bit words, running 16 shift steps per word. That equals an
        /// MSB-first 16-bit CRC fed each word's high byte and then its low byte. The initial value
        /// is 0xFFFF, there is no final XOR, and the poly argument is in normal form and reflected
        /// internally.
        /// </summary>
        private ushort calc_crc16_16(UInt16[] p_data, UInt16 len, ushort poly)
        {
            ushort poly_temp, crc_temp;
            ushort crc_value = 0xFFFF;
            poly_temp = reverse16(poly);
            for (UInt16 i = 0; i < len; i++)
            {
                crc_temp = reverse16(p_data[i]);
                crc_value ^= crc_temp;
                for (byte j = 0; j < 16; j++)
                {
                    if ((crc_value & 0x01) == 1)
                        crc_value = (ushort)((crc_value >> 1) ^ poly_temp);
                    else
                    {
                        crc_value >>= 1;
                    }
                }
            }
            crc_value = reverse16(crc_value);
            richTextBox1.AppendText("The crc_value is :" + crc_value.ToString("X") + "\r\n");
            return crc_value;
        }

        /// <summary>
        /// A 32-bit CRC with the reflected polynomial 0xEDB88320 hard-coded, initial value all ones
        /// and no final XOR. Input bytes and the result are reflected, so it matches an MSB-first
        /// CRC-32 with polynomial 0x04C11DB7 (the bit reverse of 0xEDB88320) without data
        /// reflection. With len = 0 it returns 0xFFFFFFFF.
        /// </summary>
        private uint calc_crc8_32(byte[] p_data, UInt16 len)
        {
            byte crc_temp;
            uint crc_value = 0xffffffff;
            for (UInt16 i = 0; i < len; i++)
            {
                crc_temp = reverse8(p_data[i]);
                crc_value ^= crc_temp;
                for (byte j = 0; j < 8; j++)
                {
                    if ((crc_value & 0x01) == 1)
                        crc_value = (crc_value >> 1) ^ 0xEDB88320;
                    else
                    {
                        crc_value >>= 1;
                    }
                }
            }
            crc_value = reverse32(crc_value);
            richTextBox1.AppendText("The crc_value is :" + crc_value.ToString("X") + "\r\n");
            return crc_value;
        }

        private void button22_Click(object sender, EventArgs e)
        {
            // A fixed three-word test vector for calc_crc16_16. 0xA001 is passed as the
            // normal-form polynomial and becomes 0x8005 after the internal reflection. The result
            // appears only in richTextBox1.
            UInt16[] p_data = new ushort[3];
            p_data[0] = 0x1122;
            p_data[1] = 0x3344;
            p_data[2] = 0x5566;
            calc_crc16_16(p_data, (ushort)p_data.Length, 0xA001);
        }

        private void tabPage7_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Setting Parent to Tab adds a page back to the tab control, and setting it to null
        /// removes the page from it. Pages are added in the order 7, 1, 2, 3, so that is the order
        /// they show after being re-enabled.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox1.Checked)
            {
                tabPage7.Parent = Tab;
                tabPage1.Parent = Tab;
                tabPage2.Parent = Tab;
                tabPage3.Parent = Tab;
            }
            else
            {
                tabPage1.Parent = null;
                tabPage2.Parent = null;
                tabPage3.Parent = null;
                tabPage7.Parent = null;
            }
        }

        private void button23_Click(object sender, EventArgs e)
        {
            richTextBox1.Clear();
        }
        private void button24_Click(object sender, EventArgs e)//Open MIPI short EXock reduction
        {
            writeFPGA(115, 1);
        }

        private void button25_Click(object sender, EventArgs e)//Turn off MIPI short EXock reduction
        {
            writeFPGA(115, 0);
        }

        /// <summary>
        /// RdFpgaVersion runs first to refresh board_tp before the board-type check. Register 89 is
        /// set to 0 around the factory update and back to 1 afterwards. The update routine gets
        /// isuserupdata = false, which selects the factory path. Board type 4 skips the update but
        /// still has register 89 toggled.
        /// </summary>
        private void button26_Click(object sender, EventArgs e)//factory upgrade
        {
            richTextBox1.Clear();
            this.RdFpgaVersion();
            writeFPGA(89, 0);
            isuserupdata = false;
            if (this.board_tp == 4)
            {
                richTextBox1.AppendText("T35  Factory image upgrade is not supported! ");
            }
            else
            {
                this.ALTERA_UPDATA(isuserupdata);
            }
            writeFPGA(89, 1);
        }

        private void button27_Click(object sender, EventArgs e)//read flash to file
        {
            byte[] w_data = new byte[64];
            byte[] r_data = new byte[64];

            // The text box is parsed as hexadecimal, so text that is not valid hex makes
            // Convert.ToUInt32 throw before any flash read.
            uint address_bg = Convert.ToUInt32(textBoxFlashReadSingleByte.Text, 16);
            this.readEPCS_VendE1(address_bg, r_data);
            for (int i = 0; i < 64; i++)
            {
                // Bytes are appended to the output file as unpadded lowercase hex with no
                // separator, so 0x0A and 0xA0 become "a" and "a0". Repeated clicks append to the
                // same file rather than replacing it.
                string s = r_data[i].ToString("x");
                System.IO.File.AppendAllText(@"C:/Users/demo/Desktop/updata_readflash.txt", s);
            }
        }

        /// <summary>
        /// For board type 4 this prints raw state registers 52 and 53 in hex, followed by a fixed
        /// legend of their bits. Other boards only get the temperature line, under the same
        /// board-type-2 and non-zero raw value condition used in RdFpgaVersion.
        /// </summary>
        private void button27_Click_1(object sender, EventArgs e)//Check Camera Error Bits
        {
            if (board_tp == 4)
            {
                byte fpga_state1, fpga_state2;
                fpga_state1 = this.readFPGA(52);
                fpga_state2 = this.readFPGA(53);
                richTextBox1.AppendText("===============================================\r\n");
                richTextBox1.AppendText("************fpga_state1: " + fpga_state1.ToString("x") + "***************** \r\n");
                richTextBox1.AppendText("fpga_state1[7]: mipierr_bit0_5 \r\n" +
                                        "fpga_state1[6]:MIPI Ecc no error\r\n" +
                                        "fpga_state1[5]:cfg_ERROR\r\n" +
                                        "fpga_state1[4]:ddr_alempty\r\n" +
                                        "fpga_state1[3]:ddr_alfull\r\n" +
                                        "fpga_state1[2]:addr_err\r\n" +
                                        "fpga_state1[1]:check_fail\r\n" +
                                        "fpga_state1[0]:init_done_flag\r\n");
                richTextBox1.AppendText("\r\n");
                richTextBox1.AppendText("mipierr_bit0_5[0]: Escape Entry Error. Asserted when an unrecognized escape entrycommand is received \r\n" +
                                        "mipierr_bit0_5[1]:CRC Error VC0. Set to 1 when a checksum error occurs. \r\n" +
                                        "mipierr_bit0_5[2]:CRC Error VC1. Set to 1 when a checksum error occurs. \r\n" +
                                        "mipierr_bit0_5[3]:CRC Error VC2. Set to 1 when a checksum error occurs. \r\n" +
                                        "mipierr_bit0_5[4]: CRC Error VC3. Set to 1 when a checksum error occurs.\r\n" +
                                        "mipierr_bit0_5[5]: HS RX Timeout Error. The protocol should time out when no EoT is received within a certain period in HS RX mode.\r\n");
                richTextBox1.AppendText("===============================================\r\n");
                richTextBox1.AppendText("************fpga_state2: " + fpga_state2.ToString("x") + "***************** \r\n");
                richTextBox1.AppendText("fpga_state2:  mipi_rx_inst1_ERROR[17:10]\r\n" +
                                        "\r\n" +
                                        "mipi_rx_inst1_ERROR[10]: Frame Sync Error. Asserted when a frame end is not paired with a frame start on the same virtual channel.\r\n" +
                                        "mipi_rx_inst1_ERROR[11]: Invalid Packet Length. Set to 1 if there is an invalid packet length.\r\n" +
                                        "mipi_rx_inst1_ERROR[12]: Invalid VC ID. Set to 1 if there is an invalid CSI VC ID.\r\n" +
                                        "mipi_rx_inst1_ERROR[13]: Invalid Data Type. Set to 1 if the received data is invalid.\r\n" +
                                        "mipi_rx_inst1_ERROR[14]: Error In Frame. Asserted when VSYNC END received when CRC error is present in the data packet.\r\n" +
                                        "mipi_rx_inst1_ERROR[15]: Control Error. Asserted when an incorrect line state sequence is detected.\r\n" +
                                        "mipi_rx_inst1_ERROR[16]: Start-of-Transmission (SoT) Error. Corrupted high-speed SoT leader sequence while proper synchronization can still be achieved.\r\n" +
                                        "mipi_rx_inst1_ERROR[17]: SoT Synchronization Error. Corrupted high-speed SoT leader sequence while proper synchronization cannot be expected.\r\n");
            }
            else
            {
                if (this.board_tp == 2 && (this.readFPGA(208) + this.readFPGA(209) * 256) > 0)
                {
                    this.fpga_temp = (ushort)(((this.readFPGA(208) + this.readFPGA(209) * 256)) * 693 / 1024 - 265);
                    richTextBox1.AppendText("Transmission board temperature   : " + this.fpga_temp.ToString() + "\r\n");
                }
            }
        }

        /// <summary>
        /// Index 0 selects mode 0. Any other index selects mode 1, including -1 when the selection
        /// is cleared.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)//T35 flash mode selection
        {
            if (comboBox1.SelectedIndex == 0)
                t35_flash_mode = 0;
            else
                t35_flash_mode = 1;
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)//connect select
        {
            // The current handle is closed and the library resources are released before the newly
            // selected camera is opened. isConnect stays 0 in between so other code sees no
            // connection.
            ASCOM.QHYCCD.libqhyccd.CloseQHYCCD(camhandle);
            ret = ASCOM.QHYCCD.libqhyccd.ReleaseQHYCCDResource();
            isConnect = 0;
            this.Connection.Text = "SCAN";

            richTextBox1.Clear();
            camhandle = ASCOM.QHYCCD.libqhyccd.OpenQHYCCD(id[comboBox2.SelectedIndex]);
            ASCOM.QHYCCD.libqhyccd.SetQHYCCDStreamMode(camhandle, 0);//single frame mode
            // The id entry for the selected index is a byte array that is decoded as ASCII for
            // display in the Connection text.
            string connectedcamid = System.Text.Encoding.ASCII.GetString(id[comboBox2.SelectedIndex]);
            this.Connection.Text = connectedcamid;
            MessageBox.Show("connect success");
            isConnect = 1;
            // board_tp is taken from register 204 on every connect. The boot, upgrade and
            // diagnostic buttons rely on it until RdFpgaVersion reads it again.
            this.board_tp = this.readFPGA(204);
            if (this.board_tp == 4)
            {
                this.sid = this.readFPGA(206);
                richTextBox1.AppendText("This camera support the remote upgrade function. SID is 0x" + sid.ToString("X") + ". board type is 0x" + this.board_tp.ToString("X") + "." + Environment.NewLine);
            }
            else
            {
                // Boards other than type 4 call AsmiReadSID(1) and then AsmiReadSID(0) before
                // register 206 is read. Board type 4 reads register 206 directly.
                this.AsmiReadSID(1);
                this.AsmiReadSID(0);
                this.sid = this.readFPGA(206);
                // 18 and 19 are decimal (0x12 and 0x13), while 0x20 is 32, so the accepted IDs are
                // 0x12, 0x13 and 0x20. Any other SID is reported as not supporting remote upgrade,
                // but no other state is changed.
                if (sid == 18 || sid == 19 || sid == 0x20)//KX
                {
                    richTextBox1.AppendText("This camera support the remote upgrade function. SID is 0x" + this.sid.ToString("X") + ". board type is 0x" + this.board_tp.ToString("X") + "." + Environment.NewLine);
                }
                else
                {
                    richTextBox1.AppendText("This camera does not support remote upgrade function. SID is 0x" + sid.ToString("X") + ". board type is 0x" + this.board_tp.ToString("X") + "." + Environment.NewLine);
                }
            }
        }
    }
}
