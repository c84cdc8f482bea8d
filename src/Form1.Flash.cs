/*
 * Reads, writes, erases and dumps a camera's configuration flash through vendor requests and FPGA
 * register strobes, and runs the firmware upgrade flows for two board kinds. There are two flash
 * paths: the EPCS path (EraseEPCS, writeEPCS_VendE0, readEPCS_VendE1, setEPCS_WP) and the T35
 * path. The T35 path drops write protect and holds SetAsmi_Flashcs(1) around its work, then
 * restores both. Each upgrade handler loads a file into a freshly zeroed buffer, unlocks, erases
 * the sectors the image spans, writes 64-byte pages, relocks, then triggers reconfiguration and
 * reads the version back to judge success. Shared state sits in form fields such as sid, board_tp,
 * t35_flash_mode, EndAddressPage0 and upaddress, and the long loops call Application.DoEvents so
 * the window keeps repainting.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace SdkDemo08;

public partial class Form1 : Form
{
    /// <summary>
    /// Sends one 64-byte page with vendor request 0xE2, splitting the 32-bit flash address into two
    /// 16-bit halves, low half first then high half. For example, 0x2012345 gives high 0x201 and
    /// low 0x2345.
    /// </summary>
    private void writeOnChipFlash_VendE2(uint shiftAddress, byte[] xdata)
    {
        // Division by 65536 keeps bits 16..31; the mask on the next line keeps bits 0..15.
        var addresshigh = (ushort)(shiftAddress / 65536);
        var addresslow = (ushort)(shiftAddress & 65535u);
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xE2, addresslow,addresshigh, 64, xdata);
    }

    /// <summary>
    /// Writes one 64-byte test page at a hex address. Write protect is dropped and chip select
    /// raised first, and both are restored at the end in the reverse state.
    /// </summary>
    private void button67_Click(object sender, EventArgs e)
    {
        setT35Flash_WP(false);
        SetAsmi_Flashcs(1);
        // Same data-count setting that EFINITY_UPDATA applies before its 64-byte page writes.
        SetFlashdataNum(63);
        var address = Convert.ToUInt32(textBoxFlashWriteSingleByteAddress.Text, 16);
        var value = Convert.ToByte(textBoxFlashWriteSingleByteValue.Text, 16);
        var xdata = new byte[64];
        // The pattern is value + i, truncated to a byte, so it wraps: a value of 0xF0 gives
        // F0..FF, then 00..2F.
        for (var i = 0; i < 64; i++) xdata[i] = (byte)(value + i);
        // The clock times before and after the write go to label58 and label59, so the user can
        // see how long the write took.
        var dtnow = DateTime.Now;
        label58.Text = dtnow.ToString("T");
        // In T35 flash mode the page goes out one byte per call at consecutive addresses;
        // otherwise it goes out in a single 64-byte EPCS write.
        if (t35_flash_mode == 1)
            for (var i = 0; i < 64; i++)
                writeT35flash_one((uint)(address + i), xdata[i]);
        else
            writeEPCS_VendE0(address, xdata);
        dtnow = DateTime.Now;
        label59.Text = dtnow.ToString("T");
        setT35Flash_WP(true);
        SetAsmi_Flashcs(0);
    }

    /// <summary>
    /// Standalone T35 sector erase: it unlocks and selects the flash around one erase strobe, then
    /// relocks and deselects.
    /// </summary>
    private void EraseT35Sector(uint address)
    {
        setT35Flash_WP(false);
        SetAsmi_Flashcs(1);
        SetT35AsmiAddress(address);
        // The erase command is a pulse, raised then lowered, after the address is latched.
        AsmiSectorErase(1);
        AsmiSectorErase(0);
        setT35Flash_WP(true);
        SetAsmi_Flashcs(0);
    }

    /// <summary>
    /// Same erase strobe as EraseT35Sector but without touching write protect or chip select,
    /// because EFINITY_UPDATA already holds both for its whole run.
    /// </summary>
    private void EraseT35Sector_updata(uint address)
    {
        SetT35AsmiAddress(address);
        AsmiSectorErase(1);
        AsmiSectorErase(0);
    }

    /// <summary>
    /// EPCS sector erase: latches data 255 and the address, then nests the erase pulse inside a
    /// write-enable pulse (Wren up, erase up and down, Wren down).
    /// </summary>
    private void EraseEPCS(uint address)
    {
        setAsmiData(255);
        setAsmiAddress(address);
        AsmiWren(1);
        AsmiSectorErase(1);
        AsmiSectorErase(0);
        AsmiWren(0);
    }

    private void button68_Click(object sender, EventArgs e)
    {
        var address = Convert.ToUInt32(textBoxFlashSectorErase.Text, 16);
        // board_tp 4 selects the T35 erase path; every other value uses the EPCS sequence.
        if (board_tp == 4)
            EraseT35Sector(address);
        else
            EraseEPCS(address);
    }

    /// <summary>
    /// Reverses the bit order of the low 8 bits. Each pass shifts the result left and appends bit
    /// i, so bit 0 ends up in bit 7. For example, 0x01 becomes 0x80 and 0x0A (00001010) becomes
    /// 0x50 (01010000).
    /// </summary>
    private char HToLConvert(char temp)
    {
        var i = 0;
        var val1 = 0;
        for (i = 0; i < 8; i++) val1 = (val1 << 1) + ((temp >> i) & 1);
        return (char)val1;
    }

    /// <summary>
    /// Shows 64 bytes starting at a hex address in richTextBox1.
    /// </summary>
    private void button69_Click(object sender, EventArgs e)
    {
        var xdata = new byte[64];
        var readdata = new byte[64];
        var address = Convert.ToUInt32(textBoxFlashReadSingleByte.Text, 16);
        richTextBox1.Clear();
        char temp;
        for (var i = 0; i < 64; i++)
        {
            // T35 boards read one byte per address and show it as-is. The EPCS path reads the page
            // at the address into xdata and shows byte i bit-reversed by HToLConvert.
            if (board_tp == 4)
            {
                xdata[i] = readT35flash((uint)(address + i));
                richTextBox1.Text = richTextBox1.Text + xdata[i].ToString("X2") + " ";
            }
            else
            {
                readEPCS_VendE1(address, xdata);
                temp = (char)xdata[i];
                readdata[i] = (byte)HToLConvert(temp);
                richTextBox1.Text = richTextBox1.Text + " " + readdata[i].ToString("X2");
            }
        }
    }

    /// <summary>
    /// Dumps flash starting at 0x2000000 to a chosen .BIN file, 64 bytes per read. The read loop
    /// runs 100 times, so 6400 bytes are fetched and written.
    /// </summary>
    private void button70_Click(object sender, EventArgs e)
    {
        var xdata = new byte[64];
        // The 33554432-byte (32 MiB) buffer is far larger than the 6400 bytes this handler fills.
        var readdata = new byte[33554432];
        uint startaddr = 0x0;
        var saveFileDialog1 = new SaveFileDialog();
        saveFileDialog1.Filter = "FPGA用户映像|*.BIN";
        saveFileDialog1.RestoreDirectory = true;
        saveFileDialog1.FilterIndex = 1;
        if (saveFileDialog1.ShowDialog() == DialogResult.OK)
        {
            var path = saveFileDialog1.FileName;
            progressBar1.Value = 0;
            for (var i = 0; i < 100; i++)
            {
                readEPCS_VendE1(0x2000000 + startaddr, xdata);
                Array.Copy(xdata, 0, readdata, startaddr, 64);
                startaddr += 64;
                // Progress runs from 0 to 99 across the 100 reads.
                progressBar1.Value = i;
                Application.DoEvents();
            }

            var bw = new BinaryWriter(new FileStream(path, FileMode.Create));
            for (var i = 0; i < 6400; i++) bw.Write(readdata[i]);
            bw.Close();
        }
    }

    /// <summary>
    /// Remote upgrade for EPCS-based FPGAs. It checks the chip ID, reports the running version,
    /// loads a .crpd image, erases and programs the user image area, then reconfigures and checks
    /// the version up to five times.
    /// </summary>
    private void button71_Click(object sender, EventArgs e)
    {
        richTextBox1.Clear();
        // The SID read is a pulse. The ID is then fetched from FPGA register 0xCE.
        AsmiReadSID(1);
        AsmiReadSID(0);
        var SID = readFPGA(0xCE);
        // Only SIDs 0x12, 0x13 and 0x20 go on. The image address below and the jump methods
        // choose their flash address from the field sid, not from this local SID.
        if (SID == 0x12 || SID == 0x13 || SID == 0x20)
            richTextBox1.AppendText("This camera support the remote FPGA Upgrade function. SID is 0x" +
                                    SID.ToString("X"));
        else
        {
            richTextBox1.AppendText(
                "This camera does not support remote FPGA upgrade function.SID is 0x" + SID.ToString("X"));
            return;
        }

        // The four registers 0xc8..0xcb are printed as the year-month-day-sub version string.
        ushort FPGAYear, FPGAMonth, FPGADay, FPGASUB;
        FPGAYear = readFPGA(0xc8);
        FPGAMonth = readFPGA(0xc9);
        FPGADay = readFPGA(0xca);
        FPGASUB = readFPGA(0xcb);
        richTextBox1.AppendText(Environment.NewLine);
        richTextBox1.AppendText("current FPGA firmware version is :" + FPGAYear + "-" + FPGAMonth + "-" + FPGADay + "-" +
                                FPGASUB);
        richTextBox1.AppendText(Environment.NewLine);
        // The top two bits of FPGASUB decide the reported boot mode: 10 (0x80) means user image,
        // and any other pattern is reported as factory.
        if ((FPGASUB & 0xC0) == 0x80)
            richTextBox1.AppendText("the camera was boot on the user firmware image mode");
        else
            richTextBox1.AppendText("the camera was boot on the factory firmware image mode");
        richTextBox1.AppendText(Environment.NewLine);
        richTextBox1.AppendText("now please select the new firmeware file (*.crpd) from disk");
        richTextBox1.AppendText(Environment.NewLine);
        // The 500 ms pause lets the status text settle before the modal file dialog opens.
        Thread.Sleep(500);
        var xdata = new byte[64];
        var readdata = new byte[33554432];
        var openFileDialog1 = new OpenFileDialog()
        {
            InitialDirectory = System.Environment.CurrentDirectory,
            Filter = "FPGA User Image|*.crpd",
            RestoreDirectory = true,
            FilterIndex = 1
        };
        if (openFileDialog1.ShowDialog() == DialogResult.OK)
        {
            var path = openFileDialog1.FileName;
            richTextBox1.AppendText("firmware path:" + path);
            richTextBox1.AppendText(Environment.NewLine);
            var br = new BinaryReader(new FileStream(path, FileMode.Open));
            // EndAddressPage0 is a form field, so this overwrites any end address that
            // GetUserFactoryEndAddress set earlier.
            EndAddressPage0 = br.BaseStream.Length;
            richTextBox1.AppendText("Firmware Size:" + EndAddressPage0 / 1024 + "KB ");
            // Every byte is bit-reversed on load (see HToLConvert), so the flash receives each
            // .crpd byte with its bit order flipped. The button72 path writes its file unchanged.
            for (var i = 0; i < EndAddressPage0; i++)
            {
                var temp = (char)br.ReadByte();
                readdata[i] = (byte)HToLConvert(temp);
            }

            br.Close();
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("unlock write protect of the FPGA");
            setEPCS_WP(false);
            Application.DoEvents();
            // Integer division plus one rounds up to whole 64 KiB sectors. A 300000-byte file
            // gives 300000/65536 = 4, plus 1, which is 5 sectors. An exact multiple still gets one
            // extra sector.
            var sectornum = EndAddressPage0 / 65536 + 1;
            // Uses the field sid, not the local SID read above. 0x12 maps to 0x40000 and every
            // other value to 0x2000000, matching remoteUpdate_jumpUserImage.
            var userimageaddr = sid == 0x12 ? 0x40000u : 0x2000000u;
            var dtnow = DateTime.Now;
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText((DateTime.Now - dtnow).ToString());
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("Erase sectors：" + sectornum + "\r\nErase FPGA ...");
            progressBar1.Value = 0;
            for (uint k = 0; k < sectornum; k++)
            {
                // Sectors are counted from userimageaddr, the same base the writes below use and
                // the one remoteUpdate_jumpUserImage jumps to.
                EraseEPCS(userimageaddr + k * 65536);
                // Each EPCS erase is followed by a fixed 800 ms wait; no busy flag is polled on
                // this path.
                Thread.Sleep(800);
                Application.DoEvents();
                label1.BackColor = progressBar1.BackColor;
                label1.Text = (k * 100 / sectornum).ToString() + "%";
                progressBar1.Value = (int)(k * 100 / sectornum);
            }

            // startaddr is an offset into both readdata and the flash region beginning at
            // userimageaddr.
            uint startaddr = 0x0;
            progressBar1.Value = 0;
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText((DateTime.Now - dtnow).ToString());
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("Begin to upgrade the FPGA...");
            // Pages are file length / 64 + 1. 300000 bytes gives 4688 pages. Bytes past the file
            // end come from the zeroed buffer, so the last page is padded with zeros.
            for (var i = 0; i < EndAddressPage0 / 64 + 1; i++)
            {
                Array.Copy(readdata, startaddr, xdata, 0, 64);
                writeEPCS_VendE0(userimageaddr + startaddr, xdata);
                startaddr += 64;
                // Since i * 64 never exceeds the file length, this percentage stays at or below
                // 100. For 300000 bytes the last page shows 4687 * 6400 / 300000 = 99.
                label1.Text = (i * 100 * 64 / EndAddressPage0).ToString() + "%";
                progressBar1.Value = (int)(i * 100 * 64 / EndAddressPage0);
                Application.DoEvents();
            }

            label1.Text = "100%";
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText((DateTime.Now - dtnow).ToString());
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("Done");
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("lock write protect of the FPGA");
            // Protect is restored before any jump attempt, so a failed verify below returns with
            // the flash already locked.
            setEPCS_WP(true);
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("now we try to run the new firmware");
            // Counts failed verifications. A failure increments it and retries, and the fifth
            // failure returns, so there are at most five jump attempts.
            var checktime = 0;
            while (true)
            {
                remoteUpdate_jumpUserImage();
                // The 2 s pause gives the FPGA time to reconfigure before its version registers
                // are read.
                Thread.Sleep(2000);
                Application.DoEvents();
                richTextBox1.AppendText(Environment.NewLine);
                richTextBox1.AppendText("read the FPGA version");
                FPGAYear = readFPGA(0xc8);
                FPGAMonth = readFPGA(0xc9);
                FPGADay = readFPGA(0xca);
                FPGASUB = readFPGA(0xcb);
                richTextBox1.AppendText(Environment.NewLine);
                richTextBox1.AppendText("current FPGA firmware version is :" + FPGAYear + "-" + FPGAMonth + "-" +
                                        FPGADay + "-" + FPGASUB);
                richTextBox1.AppendText(Environment.NewLine);
                // Only a top-bit pattern of 00 counts as failure here; any other pattern is
                // accepted as running the user image.
                if ((FPGASUB & 0xC0) == 0x00)
                {
                    richTextBox1.AppendText("the new firmware looks not right , we try to run again");
                    checktime++;
                    Application.DoEvents();
                    if (checktime >= 5)
                    {
                        richTextBox1.AppendText(
                            "the upgrade is failur. Please check if the BIN file is the right file");
                        return;
                    }

                    continue;
                }

                break;
            }

            richTextBox1.AppendText(
                "now the camera works in the user image mode. Please compare if the FPGA version the same with the date on the BIN filename");
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("the file name is:" + path + "      the FPGA version is:" + FPGAYear + "-" +
                                    FPGAMonth + "-" + FPGADay);
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText(
                "if the date of FPGA version is the same with the date appear on the filename, it shows the upgrade is success");
        }
        else
        {
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("no file selected");
        }
    }

    /// <summary>
    /// Programs a 256 KiB .BIN image at flash offset 0 without bit reversal: four 64 KiB sector
    /// erases, then 4096 writes of 64 bytes each.
    /// </summary>
    private void button72_Click(object sender, EventArgs e)
    {
        var xdata = new byte[64];
        var readdata = new byte[262144];
        var openFileDialog1 = new OpenFileDialog();
        openFileDialog1.Filter = "FPGA用户映像|*.BIN";
        openFileDialog1.RestoreDirectory = true;
        openFileDialog1.FilterIndex = 1;
        if (openFileDialog1.ShowDialog() == DialogResult.OK)
        {
            var path = openFileDialog1.FileName;
            using var br = new BinaryReader(new FileStream(path, FileMode.Open));
            // Reads exactly 262144 bytes. BinaryReader.ReadByte throws EndOfStreamException if the
            // file is shorter.
            for (var i = 0; i < 262144; i++) readdata[i] = br.ReadByte();
            // Echoes the first 64 loaded bytes in hex as a quick check of the file contents.
            for (var i = 0; i < 64; i++) richTextBox1.Text = richTextBox1.Text + " " + readdata[i].ToString("X");
            br.Close();
            setEPCS_WP(false);
            // The four erased sectors, 0x00000..0x30000, cover the 262144 bytes written below.
            EraseEPCS(0x00000);
            Thread.Sleep(800);
            EraseEPCS(0x10000);
            Thread.Sleep(800);
            EraseEPCS(0x20000);
            Thread.Sleep(800);
            EraseEPCS(0x30000);
            Thread.Sleep(800);
            uint startaddr = 0x0;
            progressBar1.Value = 0;
            for (var i = 0; i < 4096; i++)
            {
                Array.Copy(readdata, startaddr, xdata, 0, 64);
                writeEPCS_VendE0(startaddr, xdata);
                startaddr += 64;
                // The button caption shows the page index as a live counter.
                button72.Text = i.ToString();
                progressBar1.Value = i * 100 / 4096;
                Application.DoEvents();
            }

            setEPCS_WP(true);
        }
    }

    /// <summary>
    /// Sets EPCS write protect by latching a status value and then strobing it: protect rises, a
    /// write-enable pulse occurs, and protect falls. The two branches differ only in the value
    /// latched, 0x1c to lock and 0x00 to unlock.
    /// </summary>
    private void setEPCS_WP(bool i)
    {
        if (i == true)
        {
            // 0x1c = 000_11100
            setAsmiData(0x1c);
            AsmiSectorProtect(1);
            AsmiWren(1);
            AsmiWren(0);
            AsmiSectorProtect(0);
        }
        else
        {
            setAsmiData(0x00);
            AsmiSectorProtect(1);
            AsmiWren(1);
            AsmiWren(0);
            AsmiSectorProtect(0);
        }
    }

    /// <summary>
    /// For the T35 flash, protect is a level rather than a strobed sequence: true leaves
    /// AsmiSectorProtect at 1 and false leaves it at 0.
    /// </summary>
    private void setT35Flash_WP(bool i)
    {
        if (i == true)
        {
            AsmiSectorProtect(1);
        }
        else
        {
            AsmiSectorProtect(0);
        }
    }

    /// <summary>
    /// Applies the checkbox state directly through the EPCS sequence, whatever the board kind.
    /// </summary>
    private void checkBoxWriteProtect_CheckedChanged(object sender, EventArgs e)
    {
        if (checkBoxWriteProtect.Checked == true)
        {
            setEPCS_WP(true);
        }
        else
        {
            setEPCS_WP(false);
        }
    }

    /// <summary>
    /// Dumps 256 KiB from flash offset 0 to a .BIN file as 4096 reads of 64 bytes, the same layout
    /// that button72 writes.
    /// </summary>
    private void button66_Click_1(object sender, EventArgs e)
    {
        byte[] xdata = new byte[64];
        byte[] readdata = new byte[262144];
        UInt32 startaddr = 0x0;
        SaveFileDialog saveFileDialog1 = new SaveFileDialog();
        saveFileDialog1.Filter = "FPGA用户映像|*.BIN";
        saveFileDialog1.RestoreDirectory = true;
        saveFileDialog1.FilterIndex = 1;
        if (saveFileDialog1.ShowDialog() == DialogResult.OK)
        {
            string path = saveFileDialog1.FileName;
            progressBar1.Value = 0;
            for (int i = 0; i < 4096; i++)
            {
                readEPCS_VendE1(startaddr, xdata);
                Array.Copy(xdata, 0, readdata, startaddr, 64);
                startaddr += 64;
                progressBar1.Value = i * 100 / 4096;
                Application.DoEvents();
            }

            BinaryWriter bw = new BinaryWriter(new FileStream(path, FileMode.Create));
            for (int i = 0; i < 262144; i++)
            {
                bw.Write(readdata[i]);
            }

            bw.Close();
        }
    }

    /// <summary>
    /// Points the remote-update block at the user image and triggers reconfiguration. The base
    /// address follows the field sid: 0x12 gives 0x40000, and any other value gives 0x2000000, the
    /// same base button71 writes to.
    /// </summary>
    private void remoteUpdate_jumpUserImage()
    {
        UInt32 userimageaddr;
        if (sid == 0x12)
            userimageaddr = 0x40000;
        else
            userimageaddr = 0x2000000;
        // Reset is held high for 50 ms before release, so the parameter writes below start from a
        // reset block.
        RemoteUpdateReset(1);
        Thread.Sleep(50);
        RemoteUpdateReset(0);
        // Each parameter write latches a value with setRemoteUpdateAddress and a selector with
        // setRemoteUpdateParam, then strobes RemoteUpdateWriteParam. Value and selector must both
        // be set before the strobe. Three writes follow: selector 0b101 with 1, selector 0b100
        // with the image address, and selector 0b011 with 0.
        setRemoteUpdateParam(0b101);
        setRemoteUpdateAddress(0b1);
        RemoteUpdateWriteParam(1);
        RemoteUpdateWriteParam(0);
        setRemoteUpdateAddress(userimageaddr);
        setRemoteUpdateParam(0b100);
        RemoteUpdateWriteParam(1);
        RemoteUpdateWriteParam(0);
        setRemoteUpdateAddress(0x0);
        setRemoteUpdateParam(0b011);
        RemoteUpdateWriteParam(1);
        RemoteUpdateWriteParam(0);
        // The reconfigure pulse comes last, after all three parameters are latched.
        RemoteUpdateReconfig(1);
        RemoteUpdateReconfig(0);
    }

    //执行更新替代
    private void T35_jumpImage(ushort remote_param)
    {
        // Only the parameter is latched, and reconfigure is raised but not lowered here.
        // EFINITY_UPDATA passes 1 for the user image and 0 for the factory image.
        setRemoteUpdateParam(remote_param);
        RemoteUpdateReconfig(1);
    }

    /// <summary>
    /// Same reset, three-write and reconfigure sequence as remoteUpdate_jumpUserImage, but with the
    /// factory address: 0x0 when sid is 0x12, else 0x20.
    /// </summary>
    private void remoteUpdate_jumpFactoryImage()
    {
        UInt32 factoryimageaddr;
        if (sid == 0x12)
            factoryimageaddr = 0x0;
        else
            factoryimageaddr = 0x20;
        RemoteUpdateReset(1);
        Thread.Sleep(50);
        RemoteUpdateReset(0);
        setRemoteUpdateParam(0b101);
        setRemoteUpdateAddress(0b1);
        RemoteUpdateWriteParam(1);
        RemoteUpdateWriteParam(0);
        setRemoteUpdateAddress(factoryimageaddr);
        setRemoteUpdateParam(0b100);
        RemoteUpdateWriteParam(1);
        RemoteUpdateWriteParam(0);
        setRemoteUpdateAddress(0x0);
        setRemoteUpdateParam(0b011);
        RemoteUpdateWriteParam(1);
        RemoteUpdateWriteParam(0);
        RemoteUpdateReconfig(1);
        RemoteUpdateReconfig(0);
    }

    //Function to convert hex to integer
    private int Hex2Dec(char value)
    {
        // ':' is the character right after '9', so this range covers '1'..'9'. '0' falls through
        // to the default, which also returns 0.
        if (value > '0' && value < ':') return value - '0';
        switch (value)
        {
            case 'a': return 10;
            case 'b': return 11;
            case 'c': return 12;
            case 'd': return 13;
            case 'e': return 14;
            case 'f': return 15;
            case 'A': return 10;
            case 'B': return 11;
            case 'C': return 12;
            case 'D': return 13;
            case 'E': return 14;
            case 'F': return 15;
            // Any character that is not a hex digit silently counts as 0 instead of failing.
            default: return 0;
        }
    }

    //Function to get the end address of the current firmware
    private void GetUserFactoryEndAddress()
    {
        // Both end addresses are reset to 0 first, so cancelling the dialog leaves them at 0.
        byte[] endaddress = new byte[64];
        EndAddressPage0 = 0x0;
        EndAddressPage1 = 0x0;

        OpenFileDialog openFileDialog1 = new OpenFileDialog();
        openFileDialog1.Filter = "FirmwareMap|*.map";
        openFileDialog1.RestoreDirectory = true;
        openFileDialog1.FilterIndex = 1;
        if (openFileDialog1.ShowDialog() == DialogResult.OK)
        {
            string path = openFileDialog1.FileName;
            richTextBox1.AppendText(path);

            byte[] mapFile = System.IO.File.ReadAllBytes(path);

            // Bytes 126..133 of the .map file are read as eight hex digits, most significant
            // first, each weighted by 16^(133 - i). For example, "0004A3FF" gives 0x4A3FF =
            // 304127. A file shorter than 134 bytes throws IndexOutOfRangeException.
            for (int i = 126; i < 134; ++i)
            {
                char check = (char)mapFile[i];
                EndAddressPage0 += (long)((Math.Pow(16, 133 - i)) * (Hex2Dec(check)));
            }

            // The +1 turns the last used address into a byte count: 304127 becomes 304128 bytes,
            // shown as 297 KB.
            EndAddressPage0 += 1;
            richTextBox1.AppendText(Environment.NewLine);

            string t35size = (EndAddressPage0 / 1024).ToString();
            richTextBox1.AppendText("-----Download image size-----" + t35size + "KB----------");
        }
    }

    //T35 固件更新
    private void EFINITY_UPDATA(bool isuserupdata)
    {
        // Runs the T35 board upgrade. It checks support, loads a .BIN file, erases 4 KiB sectors
        // with busy polling, writes 64-byte pages, then jumps to the chosen image and checks the
        // version up to four times.
        byte Tflag;
        byte[] xdata = new byte[64];
        byte[] readdata = new byte[4194304];
        if (isuserupdata == true)
        {
            // upaddress is a field: 0x100000 for the user image, 0 for the factory image. Both the
            // erase and the write loops offset from it.
            upaddress = 0x100000;
            richTextBox1.AppendText("T35 board will upgrade user image...." + Environment.NewLine);
        }
        else
        {
            upaddress = 0x000000;
            richTextBox1.AppendText("T35 board will upgrade factory image...." + Environment.NewLine);
        }

        richTextBox1.AppendText("T35 board will be updating...." + Environment.NewLine);
        //启动开始
        writeFPGA(0x59, 0x0000);
        Tflag = readFPGA(0xce);

        // Bit 1 of register 0xce set means unsupported. The method then returns before write
        // protect or chip select have been changed.
        if ((Tflag & 0x02) == 0x02)
        {
            richTextBox1.AppendText("This camera does not support remote  upgrade function.STATE is 0x" +
                                    Tflag.ToString("X"));
            return;
        }
        else
        {
            richTextBox1.AppendText("This camera support the remote  Upgrade function. STATE is 0x" +
                                    Tflag.ToString("X"));
        }

        //from Flash
        setT35Flash_WP(false);
        SetAsmi_Flashcs(1);

        richTextBox1.AppendText(Environment.NewLine);
        richTextBox1.AppendText("Now please select the new firmeware file (*.BIN) from disk" + Environment.NewLine);
        OpenFileDialog openFileDialog1 = new OpenFileDialog()
        {
            InitialDirectory = System.Environment.CurrentDirectory,
            Filter = "Transmission board User Image|*.BIN",
            RestoreDirectory = true,
            FilterIndex = 1
        };
        if (openFileDialog1.ShowDialog() == DialogResult.OK)
        {
            string path = openFileDialog1.FileName;
            BinaryReader br;
            br = new BinaryReader(new FileStream(path, FileMode.Open));
            uint c;
            // c ends as the number of bytes read. The 4194304-byte (4 MiB) buffer sets the largest
            // file that fits.
            for (c = 0; br.BaseStream.Position < br.BaseStream.Length; c++)
            {
                readdata[c] = br.ReadByte();
                Application.DoEvents();
            }

            br.Close();
            Application.DoEvents();
            //Erase
            richTextBox1.AppendText("Unlock write protect of the Transmission board" + Environment.NewLine);
            setT35Flash_WP(false);
            DateTime dtnow = DateTime.Now;
            // 4 KiB sectors, rounded up with one extra: 300000 bytes gives 300000/4096 = 73, plus
            // 1, which is 74 sectors.
            long sectornum = c / 4096 + 1;
            richTextBox1.AppendText("Erase sectors：" + sectornum + "\r\nErasing ...");
            progressBar1.Value = 0;
            byte wip;
            for (uint k = 0; k < sectornum; k++)
            {
                // Spins until bit 0 of register 0x36 clears before each erase. This loop has no
                // DoEvents, so the window freezes while it waits.
                do
                {
                    wip = (byte)(readFPGA(0x36) & 0x1);
                } while (wip == 1);

                EraseT35Sector_updata(upaddress + 2 + k * 4096);
                // After the erase strobe, waits for bit 0 of register 0xce to clear, letting the
                // UI repaint meanwhile.
                while ((readFPGA(0xce) & 0x01) == 0x01)
                {
                    Application.DoEvents();
                }

                label1.Text = (k * 100 / sectornum).ToString() + "%";
                progressBar1.Value = (int)(k * 100 / sectornum);
            }

            uint startaddr = 0x0;
            progressBar1.Value = 0;
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("Erase time:" + (DateTime.Now - dtnow) + Environment.NewLine);
            richTextBox1.AppendText("Begin to upgrade ..." + Environment.NewLine);
            SetFlashdataNum(63);
            // c / 64 + 1 pages are written. 300000 bytes gives 4688 pages, and the bytes past c
            // are zeros from the new buffer.
            for (int i = 0; i < c / 64 + 1; i++)
            {
                Thread.Sleep(1);
                // The same 0x36 busy bit is polled before every page, so the next write starts
                // only after the previous one has finished.
                do
                {
                    wip = (byte)(readFPGA(0x36) & 0x1);
                } while (wip == 1);

                Application.DoEvents();

                Array.Copy(readdata, startaddr, xdata, 0, 64);
                writeEPCS_VendE0(upaddress + startaddr, xdata);
                startaddr += 64;
                label1.Text = (i * 100 * 64 / c).ToString() + "%";
                progressBar1.Value = (int)(i * 100 * 64 / c);
            }

            label1.Text = "100%";
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("Upgrade Done" + Environment.NewLine);
            richTextBox1.AppendText("Upgrade time: " + (DateTime.Now - dtnow) + Environment.NewLine);
            richTextBox1.AppendText("Lock write protect of the Transmission board" + Environment.NewLine);
            richTextBox1.AppendText("Now we try to run the new firmware" + Environment.NewLine);
            // Counts failed checks. The fourth failure breaks out with an error message; a pass
            // breaks after printing the version.
            int checktime = 0;
            while (true)
            {
                if (isuserupdata == true)
                {
                    T35_jumpImage(0b1);
                }
                else
                {
                    T35_jumpImage(0b0);
                }

                Thread.Sleep(200);
                Application.DoEvents();
                richTextBox1.AppendText("Read the Transmission board version");
                // RdFpgaVersion refreshes the fields year, month, day and subversion1 that the
                // checks below read.
                RdFpgaVersion();

                if (isuserupdata == true)
                {
                    // For the user image, a top-bit pattern of 00 or a year outside 5..96 counts
                    // as failure.
                    if (((subversion1 & 0xc0) == 0x00) || (year > 96 || year < 5))
                    {
                        richTextBox1.AppendText("The new firmware looks not right , we try to run again");
                        checktime++;
                        Application.DoEvents();
                        if (checktime >= 4)
                        {
                            richTextBox1.AppendText(
                                "The upgrade is failur. Please check if the BIN file is the right file");
                            break;
                        }

                        continue;
                    }
                    else
                    {
                        richTextBox1.AppendText(
                            "Now the camera works in the user image mode. Please compare if the Transmission board version the same with the date on the BIN filename" +
                            Environment.NewLine);
                        richTextBox1.AppendText("The file name is:" + path + Environment.NewLine +
                                                "The Transmission board version is:" + year + "-" + month + "-" + day +
                                                Environment.NewLine);
                        richTextBox1.AppendText(
                            "If the date of Transmission board version is the same with the date appear on the filename, it shows the upgrade is success");
                        Thread.Sleep(100);
                    }
                }
                else
                {
                    // For the factory image, bit 7 set or a year outside 5..96 counts as failure.
                    if (((subversion1 & 0x80) == 0x80) || (year > 96 || year < 5))
                    {
                        richTextBox1.AppendText("The new firmware looks not right , we try to run again");
                        checktime++;
                        Application.DoEvents();
                        if (checktime >= 4)
                        {
                            richTextBox1.AppendText(
                                "The upgrade is failur. Please check if the BIN file is the right file");
                            break;
                        }

                        continue;
                    }
                    else
                    {
                        richTextBox1.AppendText(
                            "Now the camera works in the factory image mode. Please compare if the Transmission board version the same with the date on the BIN filename" +
                            Environment.NewLine);
                        richTextBox1.AppendText("The file name is:" + path + Environment.NewLine +
                                                "The Transmission board version is:" + year + "-" + month + "-" + day +
                                                Environment.NewLine);
                        richTextBox1.AppendText(
                            "If the date of Transmission board version is the same with the date appear on the filename, it shows the upgrade is success");
                        Thread.Sleep(100);
                    }
                }

                break;
            }

            // Register 0x59 was written with 0 at the start and gets 1 here once the jump loop
            // ends, whether the check passed or failed. This step runs only when a file was
            // chosen.
            writeFPGA(0x59, 0x0001);
        }
        else
        {
            richTextBox1.AppendText(Environment.NewLine);
            richTextBox1.AppendText("No file selected");
        }

        // Runs after both the file and no-file branches, so protect and chip select are restored
        // unless the early unsupported return was taken.
        setT35Flash_WP(true);
        SetAsmi_Flashcs(0);
    }
}
