/*
 * Upgrades a board's configuration flash and provides test handlers for an on-chip flash, its
 * control registers and a dual-configuration block, all through the form's device helper methods.
 * button1_Click picks an upgrade path from board_tp and sid. Both Altera paths follow the same
 * order: load the image from disk into memory, clear write protect, erase sectors from upaddress,
 * write 64-byte blocks, set protection again, then jump to the new image and poll version
 * registers up to a retry limit. The on-chip-flash handlers strobe each read or write with 1 then
 * 0, and build 32-bit results from four 16-bit register reads, most significant first.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
namespace SdkDemo08
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Upgrades a 256 KiB image at offset 0 (factory) or 256 KiB (user). It sets the shared
        /// field upaddress, which the erase and write offsets are added to. Everything runs on the
        /// UI thread, and the window stays responsive only through the DoEvents calls between
        /// steps. The method returns when the file dialog is cancelled, when the version check
        /// passes, or after five failed checks. A file read error throws before the flash is
        /// touched.
        /// </summary>
        void TITAN_UPDATA(bool isuserupdata)
        {
            if (isuserupdata == true) //用户模式的镜像，从256K开始；
            {
                // All four erases and all writes below add their offset to this base, so the user
                // image spans 262144 to 524287.
                upaddress = 256 * 1024;
                richTextBox1.AppendText("TITAN board will upgrade user image...." + System.Environment.NewLine);
            }
            else //工厂模式
            {
                upaddress = 0;
                richTextBox1.AppendText("TITAN board will upgrade factory image...." + System.Environment.NewLine);
            }
            richTextBox1.AppendText("TITAN board will be updating...." + System.Environment.NewLine);
            UInt16 d1, d2, d3, d4;
            // Registers 200 to 203 are read as four version words and printed joined by dashes. d4
            // is also used to report which image the device booted from.
            d1 = readFPGA(200);
            d2 = readFPGA(201);
            d3 = readFPGA(202);
            d4 = readFPGA(203);
            richTextBox1.AppendText(System.Environment.NewLine);
            richTextBox1.AppendText("current FPGA firmware version is :" + d1.ToString() + "-" + d2.ToString() + "-" + d3.ToString() + "-" + d4.ToString());
            richTextBox1.AppendText(System.Environment.NewLine);
            // The mask keeps bits 6 to 15 and ignores the low six bits. d4 = 0x85 gives 0x80 and
            // reports user mode, while d4 = 0x185 gives 0x180 and reports factory mode.
            if ((d4 & 0xffc0) == 0x80) richTextBox1.AppendText("the camera was boot on the user firmware image mode");
            else richTextBox1.AppendText("the camera was boot on the factory firmware image mode");
            richTextBox1.AppendText(System.Environment.NewLine);
            richTextBox1.AppendText("now please select the new firmeware file (*.bin) from disk");
            // The half-second pause comes before the dialog opens, so the log lines above are
            // drawn first.
            System.Threading.Thread.Sleep(500);

            Byte[] wr_buffer = new Byte[64];
            // The whole image is held in memory, so the file is read completely, and a short file
            // fails, before the flash is unlocked.
            Byte[] bitstreamfromepc4 = new Byte[256 * 1024];

            OpenFileDialog fDialog = new OpenFileDialog();
            fDialog.InitialDirectory = System.Environment.CurrentDirectory;  //初始目录为当前文件夹
            fDialog.Filter = "FPGA用户映像|*.bin;*.rpd";
            fDialog.RestoreDirectory = true; //返回上次访问的目录
            fDialog.FilterIndex = 1;
            if (fDialog.ShowDialog() == DialogResult.OK)
            {
                string filename = fDialog.FileName;
                using BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open));
                // The extension test ignores case, so ".RPD" is bit-reversed like ".rpd". Both
                // paths read exactly 256 KiB. A shorter file makes ReadByte throw
                // EndOfStreamException before anything is unlocked or erased.
                if (System.IO.Path.GetExtension(filename).ToLowerInvariant() == ".rpd")
                {
                    for (int n = 0; n < 256 * 1024; n++)
                    {
                        char c = (char)br.ReadByte();
                        // The char cast widens the byte for HToLConvert, and the byte cast keeps
                        // only the low 8 bits of its result.
                        bitstreamfromepc4[n] = (byte)HToLConvert(c);
                    }
                }
                else
                {
                    for (int n = 0; n < 256 * 1024; n++)
                    {
                        bitstreamfromepc4[n] = br.ReadByte();
                    }
                }

                // The reader is closed here, before the long erase and write phase, so the file is
                // not held open during flashing.
                br.Close();
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("unlock write protect of the FPGA");
                // Protection is set again only after the write loop finishes. An exception during
                // erase or write leaves it cleared.
                setEPCS_WP(false); //clear protect bit
                System.Windows.Forms.Application.DoEvents();    //处理消息

                //erase all sector
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("Erase FPGA 0%...");
                // Four erases at 64 KiB steps cover upaddress to upaddress + 256 KiB. Each erase
                // is followed by a fixed 800 ms sleep, not a status poll, so the percentages only
                // count steps.
                EraseEPCS(upaddress + 0);
                System.Threading.Thread.Sleep(800);
                richTextBox1.AppendText("25%...");
                System.Windows.Forms.Application.DoEvents();    //处理消息
                EraseEPCS(upaddress + 64 * 1024);
                System.Threading.Thread.Sleep(800);
                richTextBox1.AppendText("50%...");
                System.Windows.Forms.Application.DoEvents();    //处理消息
                EraseEPCS(upaddress + 128 * 1024);
                System.Threading.Thread.Sleep(800);
                richTextBox1.AppendText("75%...");
                System.Windows.Forms.Application.DoEvents();    //处理消息
                EraseEPCS(upaddress + 192 * 1024);
                System.Threading.Thread.Sleep(800);
                richTextBox1.AppendText("100%");
                System.Windows.Forms.Application.DoEvents();    //处理消息
                //now write new firmware into flash by 64-bytes
                UInt32 addr_offset = 0;
                progressBar1.Value = 0;
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("Begin to upgrade the FPGA");
                richTextBox1.AppendText(System.Environment.NewLine);
                // 4096 blocks of 64 bytes make 262144 bytes, exactly the buffer length, so
                // addr_offset ends at 256 KiB. Each block goes to flash address upaddress +
                // addr_offset.
                for (int i = 0; i < 4 * 1024; i++)
                {
                    Array.Copy(bitstreamfromepc4, addr_offset, wr_buffer, 0, 64);
                    writeEPCS_VendE0(upaddress + addr_offset, wr_buffer);
                    addr_offset += 64;
                    // 256 * 1024 / 64 is 4096, so integer division maps i to 0 through 99 (i =
                    // 2048 shows 50). The label is set to 100% after the loop.
                    label1.Text = (i * 100 / (256 * 1024 / 64)).ToString() + "%";
                    progressBar1.Value = (i * 100 / (256 * 1024 / 64));
                    System.Windows.Forms.Application.DoEvents();    //处理消息
                }
                label1.Text = "100%";

                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("Done");
                richTextBox1.AppendText(System.Environment.NewLine);

                //set  write protect
                richTextBox1.AppendText("lock write protect of the FPGA");
                setEPCS_WP(true);  //protect
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("now we try to run the new firmware");
                // j counts failed version checks. Each failure jumps to the image again, so the
                // device gets at most five jumps before the method gives up.
                Int32 j = 0;
                while (true)
                {
                    if (isuserupdata == true) remoteUpdate_jumpUserImage(); else
                    {
                        remoteUpdate_jumpFactoryImage();
                    }
                    // The one-second sleep after each jump gives the device time to start the new
                    // image before its version registers are read.
                    System.Threading.Thread.Sleep(1000);
                    System.Windows.Forms.Application.DoEvents();    //处理消息

                    richTextBox1.AppendText(System.Environment.NewLine);
                    richTextBox1.AppendText("read the FPGA version");

                    d1 = readFPGA(200);
                    d2 = readFPGA(201);
                    d3 = readFPGA(202);
                    d4 = readFPGA(203);
                    richTextBox1.AppendText(System.Environment.NewLine);
                    richTextBox1.AppendText("current FPGA firmware version is :" + d1.ToString() + "-" + d2.ToString() + "-" + d3.ToString() + "-" + d4.ToString());
                    richTextBox1.AppendText(System.Environment.NewLine);

                    if (isuserupdata == true)
                    {
                        // The user image fails when bits 6 to 15 of d4 are all zero or when d1 is
                        // outside 5 to 96. This test is looser than the boot-mode test above,
                        // because any nonzero value in those bits passes. For example, d1 = 3
                        // forces a retry even when d4 is valid.
                        if (((d4 & 0xffc0) == 0) || (d1 < 5) || (d1 > 96))
                        {
                            richTextBox1.AppendText("the new firmware looks not right , we try to run again");
                            j++;
                            System.Windows.Forms.Application.DoEvents();    //处理消息
                            if (j < 5)
                            {
                                // continue re-runs the jump with j already raised. Only the
                                // success branch reaches the break below.
                                continue;
                            }
                            else
                            {
                                richTextBox1.AppendText("the upgrade is failur. Please check if the BIN file is the right file");
                                return;
                            }
                        }
                        else
                        {
                            // This branch does not confirm the upgrade. It prints d1-d2-d3 next to
                            // the file name so the user can compare them.
                            richTextBox1.AppendText("now the camera works in the user image mode. Please compare if the FPGA version the same with the date on the BIN filename");
                            richTextBox1.AppendText(System.Environment.NewLine);
                            richTextBox1.AppendText("the file name is:" + filename + "      the FPGA version is:" + d1.ToString() + "-" + d2.ToString() + "-" + d3.ToString());
                            richTextBox1.AppendText(System.Environment.NewLine);
                            richTextBox1.AppendText("if the date of FPGA version is the same with the date appear on the filename, it shows the upgrade is success");
                        }
                    }
                    else
                    {
                        // The factory image must have bit 7 of d4 clear (d4 = 0x40 passes, 0xC0
                        // retries), and the same 5 to 96 range applies to d1.
                        if (((d4 & 0x80) == 0x80) || (d1 < 5) || (d1 > 96))     //start from factory fw, then fw version always lower than 0x80
                        {
                            richTextBox1.AppendText("the new firmware looks not right , we try to run again");
                            j++;
                            System.Windows.Forms.Application.DoEvents();    //处理消息
                            if (j < 5)
                            {
                                continue;
                            }
                            else
                            {
                                richTextBox1.AppendText("the upgrade is failur. Please check if the BIN file is the right file");
                                return;
                            }
                        }
                        else
                        {

                            richTextBox1.AppendText("now the camera works in the factory image mode. Please compare if the FPGA version the same with the date on the BIN filename");
                            richTextBox1.AppendText(System.Environment.NewLine);
                            richTextBox1.AppendText("the file name is:" + filename + "      the FPGA version is:" + d1.ToString() + "-" + d2.ToString() + "-" + d3.ToString());
                            richTextBox1.AppendText(System.Environment.NewLine);
                            richTextBox1.AppendText("if the date of FPGA version is the same with the date appear on the filename, it shows the upgrade is success");

                        }
                    }


                    // Reached only after a successful check, because every failure either
                    // continues or returns.
                    break;

                }
            }
            else
            {
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("no file selected");
            }
        }
        /// <summary>
        /// Follows the same flow as TITAN_UPDATA for the board with sid 32, but the image can be up
        /// to 32 MiB. The erase and write lengths come from EndAddressPage0, not from the file
        /// length. The loop reads exactly 256 * 1024 * 128 bytes from the file, so any shorter file
        /// throws EndOfStreamException before write protect is cleared.
        /// </summary>
        void ERIS_UPDATA(bool isuserupdata)
        {
            if (isuserupdata == true) //用户模式的镜像，从32M开始；
            {
                // 0x2000000 is 33554432 bytes, the same size as the image buffer allocated below.
                upaddress = 0x2000000;
                richTextBox1.AppendText("ERIS board will upgrade user image...." + System.Environment.NewLine);
            }
            else //工厂模式
            {
                upaddress = 0;
                richTextBox1.AppendText("ERIS board will upgrade factory image...." + System.Environment.NewLine);
            }

            richTextBox1.AppendText("ERIS board will be updating...." + System.Environment.NewLine);
            richTextBox1.AppendText(System.Environment.NewLine);

            //获取用户映像结束地址
            richTextBox1.AppendText("Please select user *.map to get the end address.\r\n");
            // EndAddressPage0, which bounds both the erase and the write loops below, is read only
            // after this selection step.
            GetUserFactoryEndAddress();

            richTextBox1.AppendText(System.Environment.NewLine);

            //wait to select new fpga firmware
            richTextBox1.AppendText("Now please select the new firmeware file (*.rpd) from disk" + System.Environment.NewLine);
            System.Threading.Thread.Sleep(500);

            Byte[] wr_buffer = new Byte[64];
            Byte[] bitstreamfromepc4 = new Byte[256 * 1024 * 128];



            OpenFileDialog fDialog = new OpenFileDialog();
            fDialog.InitialDirectory = System.Environment.CurrentDirectory;  //初始目录为当前文件夹
            fDialog.Filter = "Transmission board User Image|*.rpd;*.bin";
            fDialog.RestoreDirectory = true; //返回上次访问的目录
            fDialog.FilterIndex = 1;
            if (fDialog.ShowDialog() == DialogResult.OK)
            {
                string filename = fDialog.FileName;
                using BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open));
                // Every byte goes through HToLConvert whatever the file extension, unlike the
                // TITAN path. In user mode the first 32 file bytes are dropped, so buffer index k
                // holds file byte k + 32 and the last 32 buffer bytes stay zero.
                for (int n = 0; n < 256 * 1024 * 128; n++)
                {
                    char c = (char)br.ReadByte();

                    if (isuserupdata == true)
                    {
                        if (n < 32)  //由于map里有一点点，读入时跳过，改为从32bytes开始
                            continue;
                        else
                        bitstreamfromepc4[n - 32] = (byte)HToLConvert(c);
                      }
                    else
                    {
                        bitstreamfromepc4[n] = (byte)HToLConvert(c);
                    }
                }
                br.Close();

                richTextBox1.AppendText("Unlock write protect of the Transmission board" + System.Environment.NewLine);
                setEPCS_WP(false); //clear protect bit
                System.Windows.Forms.Application.DoEvents();    //处理消息

                // Worked case: EndAddressPage0 = 200000 gives 200000 / 65536 = 3, plus 1 makes 4
                // sectors, which cover offsets 0 to 262143.
                long EraseEndAddressPage = EndAddressPage0 / 65536 + 1; //用户映像结束时的扇区地址，用于控制跳出去擦除循环，节省时间,用户映像结束扇区也要擦除，+1

                DateTime t1;
                t1 = System.DateTime.Now;
                richTextBox1.AppendText("Erase sectors：" + EraseEndAddressPage.ToString() + "\r\n" + "Erasing ...");
                progressBar1.Value = 0;
                // Each sector costs a fixed 800 ms sleep, so erase time grows with the image end
                // address. The percentage uses integer division by the sector count and stops
                // below 100.
                for(UInt32 i=0;i< EraseEndAddressPage; i++)
                {
                    EraseEPCS(upaddress + 65536 * i);
                    System.Threading.Thread.Sleep(800);
                    System.Windows.Forms.Application.DoEvents();    //处理消息
                    label1.BackColor = progressBar1.BackColor;
                    label1.Text = (i * 100 / EraseEndAddressPage).ToString() + "%";
                    progressBar1.Value = (int)(i * 100 / EraseEndAddressPage);

                }
                //now write new firmware into flash by 64-bytes
                UInt32 addr_offset = 0;
                progressBar1.Value = 0;
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("Erase time:"+(System.DateTime.Now - t1).ToString() + System.Environment.NewLine);
                richTextBox1.AppendText("Begin to upgrade ..." + System.Environment.NewLine);
                // EndAddressPage0 / 64 + 1 blocks are written. For 200000 that is 3126 blocks,
                // ending at offset 200064, so the byte at the end address itself is included.
                for (int i = 0; i < EndAddressPage0 / 64 + 1; i++)    //写到用户映像结束扇区，非擦除结束扇区
                {
                    Array.Copy(bitstreamfromepc4, addr_offset, wr_buffer, 0, 64);
                    writeEPCS_VendE0(upaddress + addr_offset, wr_buffer);
                    addr_offset += 64;
                    // Approximates the percentage of bytes written. With EndAddressPage0 = 200000
                    // the last block, i = 3125, gives 3125 * 6400 / 200000 = 100.
                    label1.Text = (i * 100 * 64 / EndAddressPage0).ToString() + "%";
                    progressBar1.Value = (int)(i * 100 * 64 / EndAddressPage0);
                    System.Windows.Forms.Application.DoEvents();    //处理消息
                }
                label1.Text = "100%";

                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("Upgrade Done" + System.Environment.NewLine);
                // t1 was taken before erasing, so this upgrade time includes the erase time
                // reported earlier.
                richTextBox1.AppendText("Upgrade time: " + (System.DateTime.Now - t1).ToString() + System.Environment.NewLine);

                //set  write protect
                richTextBox1.AppendText("Lock write protect of the Transmission board" + System.Environment.NewLine);
                setEPCS_WP(true);  //protect
                richTextBox1.AppendText("Now we try to run the new firmware" + System.Environment.NewLine);
                Int32 j = 0;
                while (true)
                {
                    if (isuserupdata == true) remoteUpdate_jumpUserImage(); else
                    {
                        remoteUpdate_jumpFactoryImage();
                    }
                    System.Threading.Thread.Sleep(1000);

                    System.Windows.Forms.Application.DoEvents();    //处理消息

                    richTextBox1.AppendText("Read the Transmission board version");

                    // The checks and messages below read the year, month, day and subversion1
                    // members after this call.
                    RdFpgaVersion();  //读传输板固件版本
                    if (isuserupdata == true)
                    {
                        // Same acceptance rule as the TITAN user check, applied to subversion1 and
                        // year. Here j < 4 allows at most four jumps, one fewer than on TITAN.
                        if (((subversion1 & 0xffc0) == 0) || (year < 5) || (year > 96))
                        {
                            richTextBox1.AppendText("The new firmware looks not right , we try to run again");
                            j++;
                            System.Windows.Forms.Application.DoEvents();    //处理消息
                            if (j < 4)
                            {
                                continue;
                            }
                            else
                            {
                                richTextBox1.AppendText("The upgrade is failur. Please check if the BIN file is the right file");
                                return;
                            }
                        }
                        else
                        {
                            richTextBox1.AppendText("Now the camera works in the user image mode. Please compare if the Transmission board version the same with the date on the BIN filename" + System.Environment.NewLine);

                            // day is joined without ToString, and string concatenation converts it
                            // the same way.
                            richTextBox1.AppendText("The file name is:" + filename + "      The Transmission board version is:" + year.ToString() + "-" + month.ToString() + "-" + day + System.Environment.NewLine);
                            richTextBox1.AppendText("If the date of Transmission board version is the same with the date appear on the filename, it shows the upgrade is success");
                            System.Threading.Thread.Sleep(500);
                        }
                    }
                    else
                    {
                        // The factory image must have bit 7 of subversion1 clear, with year in 5
                        // to 96.
                        if (((subversion1 & 0x80) == 0x80) || (year < 5) || (year > 96))     //start from factory fw 
                        {
                            richTextBox1.AppendText("The new firmware looks not right , we try to run again");
                            j++;
                            System.Windows.Forms.Application.DoEvents();    //处理消息
                            if (j < 4)
                            {
                                continue;
                            }
                            else
                            {
                                richTextBox1.AppendText("The upgrade is failur. Please check if the BIN file is the right file");
                                return;
                            }
                        }
                        else
                        {
                            richTextBox1.AppendText("Now the camera works in the factory image mode. Please compare if the Transmission board version the same with the date on the BIN filename" + System.Environment.NewLine);

                            richTextBox1.AppendText("The file name is:" + filename + "      The Transmission board version is:" + year.ToString() + "-" + month.ToString() + "-" + day + System.Environment.NewLine);
                            richTextBox1.AppendText("If the date of Transmission board version is the same with the date appear on the filename, it shows the upgrade is success");
                            System.Threading.Thread.Sleep(500);



                        }
                    }

                    // reset switch
                    writeFPGA(0x59, 1);

                    // Only the success branches reach this break, just after the 0x59 write.
                    // Failure returns skip it, and the caller then makes the same write.
                    break;
                }

            }
            else
            {
                richTextBox1.AppendText(System.Environment.NewLine);
                richTextBox1.AppendText("No file selected");
            }
        }
        /// <summary>
        /// sid 32 selects the ERIS path. Any other value goes to TITAN_UPDATA.
        /// </summary>
        void ALTERA_UPDATA(bool isuserupdata)
        {
            if(sid==32)
            ERIS_UPDATA(isuserupdata);
            else TITAN_UPDATA(isuserupdata);

        }



        //用户升级按钮按下
        private void button1_Click(object sender, EventArgs e)
        {
            richTextBox1.Clear();
            // The version read fills the form's version members before the upgrade starts.
            RdFpgaVersion();

            writeFPGA(0x59, 0);//进入error模式，传输板

            // The field isuserupdata is set and then passed on. board_tp 4 takes the EFINITY path,
            // and every other value takes the Altera paths.
            isuserupdata = true;
            if (board_tp == 4)
                EFINITY_UPDATA(isuserupdata);
            else
                ALTERA_UPDATA(isuserupdata);

            // Runs after whichever path returns, including after a cancelled dialog or failed
            // version checks. It does not run when an exception escapes.
            writeFPGA(0x59, 1);//reset传输板
        }

        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {
        }

        //--------------------------------------------------------------------------
        //ocf test page
        //--------------------------------------------------------------------------
        private void button2_Click(object sender, EventArgs e)
        {
            // Both text boxes are parsed as hexadecimal, and text that is not valid hex throws
            // before any register is touched.
            setOCF_address_register(Convert.ToUInt16(textBoxOCFControlWriteAddress.Text, 16));
            setOCF_data(Convert.ToUInt32(textBoxOCFControlWriteData.Text, 16))
                ;
            // The 1-then-0 pulse on the write control commits the address and data set just above.
            writeOCF_register(1);
            writeOCF_register(0);
        }

        /// <summary>
        /// Selects a control register, pulses the read control, then combines registers 209 to 212
        /// from most to least significant. Words 0x12, 0x34, 0x56 and 0x78 give 0x12345678. A top
        /// word of 0x80 or more makes the Int32 sum negative, and the cast back to UInt32 restores
        /// the same bit pattern.
        /// </summary>
        private UInt32 readOCF_registerValue(UInt16 address)
        {
            setOCF_address_register(address);//读控制和状态寄存器
                                              //read
            readOCF_register(1);
            readOCF_register(0);
            Int32 value = readFPGA2(209) * 0x1000000 + readFPGA2(210) * 0x10000 + readFPGA2(211) * 0x100 + readFPGA2(212);
            return (UInt32)value;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            UInt32 result = readOCF_registerValue(Convert.ToUInt16(textBoxOCFControlReadAddress.Text, 16));
            // Shown as uppercase hex without leading zeros.
            textBoxOCFControlReadData.Text = result.ToString("X");
        }

        private void button6_Click(object sender, EventArgs e)
        {
            resetOCF(0);
            resetOCF(1);
        }

        //--------------------------------------------------------------------------
        //ocf control test page
        //--------------------------------------------------------------------------
        private void button7_Click_1(object sender, EventArgs e)
        {
            setOCF_burstCount(1);
        }
        /// <summary>
        /// Each write sets the burst count to 1, then the address and the full 32-bit value, and
        /// pulses the data-write control.
        /// </summary>
        private void writeFlashSingleByte(UInt32 address, UInt32 value)
        {
            setOCF_burstCount(1);
            setOCF_address(address);
            setOCF_data(value);
            writeOCF_data(1);
            writeOCF_data(0);
        }

        private void button8_Click(object sender, EventArgs e)
        {
            writeFlashSingleByte(Convert.ToUInt32(textBoxOCFWriteFlashAddress.Text, 16), Convert.ToUInt32(textBoxOCFWriteFlashData.Text, 16));
        }

        /// <summary>
        /// Sets only the address before pulsing read, so the current burst count stays as it is.
        /// The 32-bit result is built from registers 205 to 208, most significant first.
        /// </summary>
        private UInt32 readFlashSingleByte(UInt32 address)
        {
            setOCF_address(address);
            readOCF_data(1);
            readOCF_data(0);

            Int32 value = readFPGA2(205) * 0x1000000 + readFPGA2(206) * 0x10000 + readFPGA2(207) * 0x100 + readFPGA2(208);

            return (UInt32)value;
        }
        private void button9_Click(object sender, EventArgs e)
        {
            UInt32 result = readFlashSingleByte(Convert.ToUInt32(textBoxOCFReadFlashAddress.Text, 16));
            // The result replaces the button's own caption.
            button9.Text = result.ToString("X");
        }

        private void button100_Click(object sender, EventArgs e)
        {
            // These locals hide the form members of the same names inside this handler, so the
            // values used by ERIS_UPDATA are not changed. The output order here is
            // day-month-year-subversion.
            UInt16 day = readFPGA2(200);
            UInt16 month = readFPGA2(201);
            UInt16 year = readFPGA2(202);
            UInt16 subversion1 = readFPGA2(203);

            button100.Text = day.ToString() + "-" + month.ToString() + "-" + year.ToString() + "-" + subversion1.ToString();
        }

        //-------------------------------------------------------------------
        //ocf page test page
        //-------------------------------------------------------------------		
        private void OCFCommand(UInt32 pageAddress, UInt32 sectorAddress, UInt32 wpSector1, UInt32 wpSector2, UInt32 wpSector3, UInt32 wpSector4, UInt32 wpSector5)
        {
            UInt32 sectorEraseCommand;
            sectorEraseCommand = pageAddress;
            sectorEraseCommand = (sectorAddress << 20) + sectorEraseCommand;
            sectorEraseCommand = (wpSector1 << 23) + sectorEraseCommand;
            sectorEraseCommand = (wpSector2 << 24) + sectorEraseCommand;
            sectorEraseCommand = (wpSector3 << 25) + sectorEraseCommand;
            sectorEraseCommand = (wpSector4 << 26) + sectorEraseCommand;
            sectorEraseCommand = (wpSector5 << 27) + sectorEraseCommand;
            sectorEraseCommand = (0x0fu << 28) + sectorEraseCommand;
            setOCF_address_register(1);
            setOCF_data(sectorEraseCommand);
            writeOCF_register(1);
            writeOCF_register(0);
        }

        private void button10_Click_1(object sender, EventArgs e)
        {
            UInt32 sectorEraseCommand;

            // Builds the same word as OCFCommand from decimal text boxes, since there is no base
            // argument, and shows it in textBox1 before writing.
            sectorEraseCommand = Convert.ToUInt32(textBoxPageEraseAddress.Text);
            sectorEraseCommand = (Convert.ToUInt32(textBoxSectorEraseAddress.Text) << 20) + sectorEraseCommand;
            sectorEraseCommand = (Convert.ToUInt32(textBoxWriteProtectSector1.Text) << 23) + sectorEraseCommand;
            sectorEraseCommand = (Convert.ToUInt32(textBoxWriteProtectSector2.Text) << 24) + sectorEraseCommand;
            sectorEraseCommand = (Convert.ToUInt32(textBoxWriteProtectSector3.Text) << 25) + sectorEraseCommand;
            sectorEraseCommand = (Convert.ToUInt32(textBoxWriteProtectSector4.Text) << 26) + sectorEraseCommand;
            sectorEraseCommand = (Convert.ToUInt32(textBoxWriteProtectSector5.Text) << 27) + sectorEraseCommand;
            sectorEraseCommand = (0x0fu << 28) + sectorEraseCommand;
            textBox1.Text = sectorEraseCommand.ToString("X");
            setOCF_address_register(1);
            setOCF_data(sectorEraseCommand);
            writeOCF_register(1);
            writeOCF_register(0);
        }

        private void button11_Click_2(object sender, EventArgs e)
        {
            // Status register 0: bits 0 and 1 hold the state, and bits 2, 3 and 4 flag read, write
            // and erase success. For example, 0x0A decodes as BUSY_WRITE, Read Failed, Write
            // Successful, Erase Failed.
            UInt32 result = readOCF_registerValue(0);
            String tempLabel = "";
            if ((result & 0x00000003) == 0) tempLabel = "IDLE  /  ";
            else if ((result & 0x00000003) == 1) tempLabel = "BUSY_ERASE  /  ";
            else if ((result & 0x00000003) == 2) tempLabel = "BUSY_WRITE  /  ";
            else if ((result & 0x00000003) == 3) tempLabel = "BUSY_READ  /  ";
            if ((result & 0x00000004) == 0) tempLabel = tempLabel + "Read Failed  /  ";
            else tempLabel = tempLabel + "Read Successful  /  ";
            if ((result & 0x00000008) == 0) tempLabel = tempLabel + "Write Failed  /  ";
            else tempLabel = tempLabel + "Write Successful  /  ";
            if ((result & 0x00000010) == 0) tempLabel = tempLabel + "Erase Failed  /  ";
            else tempLabel = tempLabel + "Erase Successful  /  ";

            labelStatus.Text = tempLabel;
        }

        private void labelReadStatus_Click(object sender, EventArgs e)
        {

        }

        private void button12_Click(object sender, EventArgs e)
        {
            richTextBox1.Clear();

            UInt32 value;
            // Reads 1024 consecutive addresses starting at the hex start address. Each read is a
            // separate address set, strobe and four-register fetch.
            UInt32 flashAddress = Convert.ToUInt32(textBoxOCFReadFlashAddress.Text, 16);

            resetOCF(0);
            resetOCF(1);

            for (UInt32 i = flashAddress; i < (flashAddress + 1024); i++)
            {
                value = readFlashSingleByte(i);
                richTextBox1.AppendText(value.ToString("X") + " ");
                System.Windows.Forms.Application.DoEvents();    //处理消息
            }
        }

        /// <summary>
        /// Writes 1024 consecutive addresses with a value that goes up by one per address. Start
        /// value 0x10 writes 0x10, then 0x11, and so on.
        /// </summary>
        private void button13_Click_1(object sender, EventArgs e)
        {
            richTextBox1.Clear();

            UInt32 value;
            UInt32 flashAddress;
            flashAddress = Convert.ToUInt32(textBoxOCFWriteFlashAddress.Text, 16);
            value = Convert.ToUInt32(textBoxOCFWriteFlashData.Text, 16);

            for (UInt32 i = flashAddress; i < (flashAddress + 1024); i++)
            {
                writeFlashSingleByte(i, value);
                richTextBox1.AppendText("(" + i.ToString("X") + " " + value.ToString("X") + ") ");
                richTextBox1.AppendText(System.Environment.NewLine);
                // Reads the result words 209 to 212 with no new register-read strobe, so it
                // decodes whatever they hold after the write.
                Int32 temp = readFPGA2(209) * 0x1000000 + readFPGA2(210) * 0x10000 + readFPGA2(211) * 0x100 + readFPGA2(212);
                labelReadStatus.Text = temp.ToString("X");
                UInt32 result = (UInt32)temp;
                String tempLabel = "";
                if ((result & 0x00000003) == 0) richTextBox1.AppendText("IDLE  /  ");
                else if ((result & 0x00000003) == 1) richTextBox1.AppendText("BUSY_ERASE  /  ");
                else if ((result & 0x00000003) == 2)
                {
                    // A write found still busy triggers an on-chip-flash reset before the next
                    // address is written.
                    richTextBox1.AppendText("BUSY_WRITE  /  try to reset OCF");
                    resetOCF(0);
                    resetOCF(1);
                }
                else if ((result & 0x00000003) == 3) richTextBox1.AppendText("BUSY_READ  /  ");
                if ((result & 0x00000004) == 0) richTextBox1.AppendText("Read Failed  /  ");
                else richTextBox1.AppendText("Read Successful  /  ");
                if ((result & 0x00000008) == 0)
                {
                    richTextBox1.AppendText("Write Failed  /  ");
                }
                else richTextBox1.AppendText("Write Successful  /  ");
                if ((result & 0x00000010) == 0) richTextBox1.AppendText("Erase Failed  /  ");
                else richTextBox1.AppendText("Erase Successful  /  ");

                labelStatus.Text = tempLabel;

                System.Windows.Forms.Application.DoEvents();    //处理消息
                value++;
            }
        }
        //--------------------------------------------------------------------------
        //vend request E0 and E2 test
        //--------------------------------------------------------------------------
        private void button14_Click(object sender, EventArgs e)
        {
            Byte[] buffer = new Byte[64];
            UInt32 flashOffset = Convert.ToUInt32(textBoxOCFReadFlashAddress.Text, 16);
            resetOCF(0);
            resetOCF(1);
            // Fetches one 64-byte block in a single request, unlike the per-word reads above,
            // after resetting the on-chip flash.
            readOnChipFlash_VendE3(flashOffset, buffer);
            richTextBox1.Clear();
            for (Int32 i = 0; i < 64; i++)
            {
                // Rebuilds the whole text for each byte, producing space-separated hex with no
                // leading zeros.
                richTextBox1.Text = richTextBox1.Text + " " + buffer[i].ToString("X");
            }
        }

        private void button15_Click_2(object sender, EventArgs e)
        {
            UInt32 flashOffset = Convert.ToUInt32(textBoxOCFWriteFlashAddress.Text, 16);
            DateTime t1;
            t1 = System.DateTime.Now;
            Byte[] buffer = new Byte[64];
            // The test pattern is bytes 0 to 63.
            for (Int32 i = 0; i < 64; i++) buffer[i] = (Byte)i;
            t1 = System.DateTime.Now; //读系统时钟DateTime.Now
            // The "T" format shows whole seconds, so the two labels bracket the write time only to
            // one-second precision.
            label58.Text = t1.ToString("T");

            writeOnChipFlash_VendE2(flashOffset, buffer);

            t1 = System.DateTime.Now;
            label59.Text = t1.ToString("T");

        }
        //--------------------------------------------------------------------------
        //dual config test page
        //--------------------------------------------------------------------------

        private void button101_Click(object sender, EventArgs e)
        {
            UInt16 dc_address = Convert.ToUInt16(textBoxDualConfigReadAddress.Text, 16);
            setDualConfigAddress(dc_address);
            readDualConfig(1);
            // Only strobes the read, so this handler displays nothing.
            readDualConfig(0);
        }

        private void writeDualConfigRegister(UInt16 address, UInt32 data)
        {
            setDualConfigAddress(address);
            setDualConfigData(data);
            writeDualConfig(1);
            writeDualConfig(0);
        }

        /// <summary>
        /// 0 writes 1 to dual-config register 1, and any other value writes 3.
        /// </summary>
        private void selectDualConfigImage(UInt16 value)
        {
            if (value == 0) writeDualConfigRegister(1, 1);
            else writeDualConfigRegister(1, 3);
        }

        private void dualConfig_reconfig()
        {
            // Writes 2 and then 1 to dual-config register 0, in that order.
            writeDualConfigRegister(0, 2);
            writeDualConfigRegister(0, 1);
        }

        private void button102_Click(object sender, EventArgs e)
        {
            UInt16 dc_address = Convert.ToUInt16(textBoxDualConfigWriteAddress.Text, 16);
            UInt32 dc_data = Convert.ToUInt32(textBoxDualConfigWriteData.Text, 16);
            writeDualConfigRegister(dc_address, dc_data);
        }

        private void button16_Click_1(object sender, EventArgs e)
        {
            // Argument 1 leads to data 3 in register 1.
            selectDualConfigImage(1);
        }

        private void button104_Click(object sender, EventArgs e)
        {
            // Argument 0 leads to data 1 in register 1.
            selectDualConfigImage(0);
        }

        private void button105_Click(object sender, EventArgs e)
        {
            dualConfig_reconfig();
        }


        //--------------------------------------------------------------------	
        //   read on chip flash test
        //--------------------------------------------------------------------

        private void button200_Click(object sender, EventArgs e)    //读app1
        {
            // The range from 0xAC00 to 0x137FF read 16 addresses per 64-byte block gives 0x8C00 /
            // 16 = 2240 blocks. 2240 * 64 is 143360, which is 0x23000, exactly file_read_len, so
            // the buffer is filled to its end.
            UInt32 app1_start = 0xAC00;
            UInt32 app1_end = 0x137FF;
            UInt32 file_read_len = 0x023000;
            UInt32 sectorStartAddress;
            Byte[] readBuffer = new Byte[64];
            Byte[] file_read_buffer = new Byte[file_read_len];
            UInt32 file_read_offset = 0;
            //bin file
            string filename;
            System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
            save.Filter = "MAX10用户映像|*.BJN";
            save.RestoreDirectory = true;
            save.FilterIndex = 1;

            if (save.ShowDialog() == DialogResult.OK)
            {
                filename = save.FileName;

                progressBar1.Value = progressBar1.Minimum;
                // The bar is rescaled to flash addresses for the loop and set back to 0 to 100
                // afterwards.
                progressBar1.Minimum = (int)app1_start;
                progressBar1.Maximum = (int)app1_end;

                resetOCF(0);
                resetOCF(1);

                file_read_offset = 0;

                richTextBox1.Clear();

                for (sectorStartAddress = app1_start; (sectorStartAddress < (app1_end + 1)); sectorStartAddress += 16)
                {
                    // Each block is also dumped to the log under its start address.
                    readOnChipFlash_VendE3(sectorStartAddress, readBuffer);
                    Array.Copy(readBuffer, 0, file_read_buffer, file_read_offset, 64);
                    richTextBox1.AppendText(System.Environment.NewLine);
                    richTextBox1.AppendText("sectorStartAddress:" + sectorStartAddress.ToString("X"));
                    richTextBox1.AppendText(System.Environment.NewLine);
                    for (int j = 0; j < 64; j++)
                    {
                        richTextBox1.AppendText(readBuffer[j].ToString("X") + " ");
                    }
                    file_read_offset += 64;
                    progressBar1.Value = (int)sectorStartAddress;
                    System.Windows.Forms.Application.DoEvents();    //处理消息
                }
                progressBar1.Minimum = 0;
                progressBar1.Maximum = 100;

                //generate file
                BinaryWriter sw = new BinaryWriter(new FileStream(filename, System.IO.FileMode.Create));
                for (Int32 i = 0; i < file_read_len; i++)
                {
                    sw.Write(file_read_buffer[i]);
                }
                sw.Close();
            }
        }
        private void button201_Click(object sender, EventArgs e) //读工厂应用程序
        {
            // The factory range also spans 0x8C00 addresses, which makes 2240 blocks and the same
            // 0x23000-byte file as button200. It skips the log dump.
            UInt32 factory_start = 0x2000;
            UInt32 factory_end = 0xABFF;
            UInt32 file_read_len = 0x023000;
            UInt32 sectorStartAddress;
            Byte[] readBuffer = new Byte[64];
            Byte[] file_read_buffer = new Byte[file_read_len];
            UInt32 file_read_offset = 0;
            //bin file
            string filename;
            System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
            save.Filter = "MAX10用户映像|*.BJN";
            save.RestoreDirectory = true;
            save.FilterIndex = 1;

            if (save.ShowDialog() == DialogResult.OK)
            {
                filename = save.FileName;

                progressBar1.Value = progressBar1.Minimum;
                progressBar1.Minimum = (int)factory_start;
                progressBar1.Maximum = (int)factory_end;

                resetOCF(0);
                resetOCF(1);

                file_read_offset = 0;

                for (sectorStartAddress = factory_start; (sectorStartAddress < (factory_end + 1)); sectorStartAddress += 16)
                {
                    readOnChipFlash_VendE3(sectorStartAddress, readBuffer);
                    Array.Copy(readBuffer, 0, file_read_buffer, file_read_offset, 64);
                    file_read_offset += 64;
                    progressBar1.Value = (int)sectorStartAddress;
                    System.Windows.Forms.Application.DoEvents();    //处理消息
                }
                progressBar1.Minimum = 0;
                progressBar1.Maximum = 100;

                //generate file
                BinaryWriter sw = new BinaryWriter(new FileStream(filename, System.IO.FileMode.Create));
                for (Int32 i = 0; i < file_read_len; i++)
                {
                    sw.Write(file_read_buffer[i]);
                }
                sw.Close();
            }

        }
    }
}
