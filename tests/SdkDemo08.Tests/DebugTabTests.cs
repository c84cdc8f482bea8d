/*
 * Drives the flash, dual-config and on-chip flash debug controls of the main window against
 * simulated cameras. Each test checks the register writes, flash contents, saved files and log
 * text that each click produces. Every test gives Driver.Run either the shipped camera set or one
 * camera built from a preset, then connects, fills text or combo boxes, clicks a control by name
 * and asserts. File dialogs take their paths in order from the Files queue, so each path is queued
 * before the click that opens its dialog. A path still queued afterwards shows that no dialog
 * opened.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SdkDemo08.Tests
{
    public class DebugTabTests
    {
        /// <summary>
        /// Each preset line gives a bank, a register and its starting value. This one puts board
        /// type 4, the T35 type, in bank 0 register 204, and 0x3C in register 205, which is the
        /// byte the T35 reads below return.
        /// </summary>
        const string T35 = "0 204 4\n0 205 0x3C\n";
        /// <summary>
        /// The EPCS preset puts board type 2 in register 204, 0x5A in register 205 (the value
        /// single-byte reads return), and 0x20 in register 206, which button63 then shows as its
        /// caption.
        /// </summary>
        const string Epcs = "0 204 2\n0 205 0x5A\n0 206 0x20\n";

        [Fact]
        public void t35_flash_chip_select_picks_the_select_code_and_the_byte64_path()
        {
            Driver.Run(Driver.Cameras("T35", T35), d =>
            {
                d.Connect();
                d.Get<TextBox>("textBoxFlashWriteSingleByteAddress").Text = "1000";
                // With comboBox1 at index 1, the 64-byte write selects the chip with code 2 in
                // register 132 and clears it with 0, and no other value ever appears there.
                d.Get<ComboBox>("comboBox1").SelectedIndex = 1;
                d.Click("button67");
                Assert.Equal(new[] { 2, 0 }, d.Written(0, 132).Distinct());
                // The value box keeps its starting 0x55, so register 110 receives 0x55 counting up
                // to 0x94. The simulated flash at 0x1000 still reads 0xFF after this path.
                Assert.Equal(Enumerable.Range(0x55, 64), d.Written(0, 110));
                Assert.Equal(0xFF, d.Camera.Flash[0x1000]);
                // Back at index 0, a single-byte write must add exactly 1 then 0 after the 130
                // writes the 64-byte job left in register 132, so the select code follows the
                // combo box on every access.
                d.Get<ComboBox>("comboBox1").SelectedIndex = 0;
                d.Click("button65");
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 132).Skip(130));
            });
        }

        [Fact]
        public void asmi_reset_sets_and_releases_register_115()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect();
                // button24 leaves register 115 at 1 until button25 writes 0, so the register's
                // whole history is the single pulse 1 then 0.
                d.Click("button24");
                Assert.Equal(1, d.Register(0, 115));
                d.Click("button25");
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 115));
            });
        }

        [Fact]
        public void write_protect_locks_and_unlocks_the_flash()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect();
                var box = d.Get<CheckBox>("checkBoxWriteProtect");
                // Checking then unchecking writes 0x1C and then 0x00 to register 110, and each
                // change pulses 1 then 0 on registers 117 and 119, so both edges reach the camera.
                box.Checked = true;
                box.Checked = false;
                Assert.Equal(new[] { 0x1C, 0x00 }, d.Written(0, 110));
                Assert.Equal(new[] { 1, 0, 1, 0 }, d.Written(0, 117));
                Assert.Equal(new[] { 1, 0, 1, 0 }, d.Written(0, 119));
            });
        }

        [Fact]
        public void single_byte_access_on_an_epcs_board()
        {
            Driver.Run(Driver.Cameras("EPCS", Epcs), d =>
            {
                d.Connect();
                d.Click("button63");
                Assert.Equal("20", d.Get<Button>("button63").Text);
                // Flash addresses are typed in hex, so 00012345 is sent as 0x00012345. After a
                // pulse on register 112, the byte from register 205 becomes button64's caption.
                d.Get<TextBox>("textBoxFlashReadSingleByte").Text = "00012345";
                d.Click("button64");
                Assert.Equal("5A", d.Get<Button>("button64").Text);
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 112));
                d.Get<TextBox>("textBoxFlashWriteSingleByteAddress").Text = "00023456";
                // On EPCS the single-byte write is triggered by a pulse on register 120 and sends
                // the value box's starting 0x55 through register 110.
                d.Click("button65");
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 120));
                Assert.Equal(0x55, d.Register(0, 110));
                d.Get<TextBox>("textBoxFlashSectorErase").Text = "00030000";
                // Sector erase pulses register 116. On EPCS each of the three addresses fills all
                // four registers 105 to 108.
                d.Click("button68");
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 116));
                Assert.Equal(new uint[] { 0x00012345, 0x00023456, 0x00030000 }, d.Addresses(105, 108));
            });
        }

        [Fact]
        public void single_byte_access_on_a_t35_board_uses_24_bit_addresses()
        {
            Driver.Run(Driver.Cameras("T35", T35), d =>
            {
                d.Connect();
                d.Get<TextBox>("textBoxFlashReadSingleByte").Text = "00012345";
                // The read shows 3C, the value the T35 preset holds in register 205.
                d.Click("button64");
                Assert.Equal("3C", d.Get<Button>("button64").Text);
                d.Get<TextBox>("textBoxFlashWriteSingleByteAddress").Text = "00023456";
                d.Click("button65");
                // On T35 the single-byte write is pulsed on register 255 instead of 120.
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 255));
                d.Get<TextBox>("textBoxFlashSectorErase").Text = "00030000";
                d.Click("button68");
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 116));
                // Register 105 is never written, so every T35 address travels in the three
                // registers 106 to 108. For example, 0x00030000 becomes 03 00 00.
                Assert.Empty(d.Written(0, 105));
                Assert.Equal(new uint[] { 0x012345, 0x023456, 0x030000 }, d.Addresses(106, 108));
            });
        }

        [Fact]
        public void byte64_writes_a_counting_block_that_read64_shows_bit_reversed()
        {
            Driver.Run(Driver.Cameras("EPCS", Epcs), d =>
            {
                d.Connect();
                d.Get<TextBox>("textBoxFlashWriteSingleByteAddress").Text = "1000";
                // Value F0 starts the block and each byte adds 1 within a byte, wrapping past
                // 0xFF: byte 15 is 0xFF, byte 16 is 0x00 and byte 63 is 0x2F.
                d.Get<TextBox>("textBoxFlashWriteSingleByteValue").Text = "F0";
                d.Click("button67");
                var block = Enumerable.Range(0, 64).Select(i => (byte)(0xF0 + i)).ToArray();
                Assert.Equal(block, Driver.Slice(d.Camera.Flash, 0x1000, 64));
                Assert.NotEqual("counter", d.Get<Label>("label58").Text);
                Assert.NotEqual("counter", d.Get<Label>("label59").Text);
                d.Get<TextBox>("textBoxFlashReadSingleByte").Text = "1000";
                // button69 reads 64 bytes from the read address and logs each one as a space and
                // two hex digits of its bit-reversed value, so 0xF0 shows as 0F and 0xF1 as 8F.
                d.Click("button69");
                Assert.Equal(string.Concat(block.Select(b => " " + Driver.Reverse(b).ToString("X2"))), d.Log);
            });
        }

        [Fact]
        public void read64_on_a_t35_board_shows_each_byte_as_read()
        {
            Driver.Run(Driver.Cameras("T35", T35), d =>
            {
                d.Connect();
                // On T35 each of the 64 bytes is logged unreversed as two digits followed by a
                // space, so the separator trails here while it leads on EPCS.
                d.Click("button69");
                Assert.Equal(string.Concat(Enumerable.Repeat("3C ", 64)), d.Log);
            });
        }

        [Fact]
        public void sector_write_fills_64KiB_at_32MiB_with_an_address_pattern()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect();
                // button18 writes the 64 KiB from 0x2000000 up to 0x200FFFF in 64-byte pages, and
                // pulses register 116 once for the whole sector.
                d.Click("button18");
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 116));
                // Each page starts with its own address in big-endian order, then two zero bytes,
                // then 57 counting down to 0. For example, the page at 0x2000040 reads 02 00 00 40
                // 00 00 39 38 ... 00.
                for (uint page = 0x2000000; page < 0x2010000; page += 64)
                {
                    var block = Driver.Slice(d.Camera.Flash, page, 64);
                    Assert.Equal(new[] { (byte)(page >> 24), (byte)(page >> 16), (byte)(page >> 8), (byte)page, (byte)0, (byte)0 }, block.Take(6));
                    Assert.Equal(Enumerable.Range(6, 58).Select(i => (byte)(63 - i)), block.Skip(6));
                }
                // The first byte after the sector stays erased at 0xFF, so the fill ends exactly
                // at 64 KiB.
                Assert.Equal(0xFF, d.Camera.Flash[0x2010000]);
            });
        }

        [Fact]
        public void factory_image_written_from_a_bin_reads_back_the_same()
        {
            // A 256 KiB .BIN goes in through button72, button66 saves the flash back to another
            // file, and that file is compared only after Run returns.
            var image = Driver.Pattern(256 * 1024);
            var back = Driver.TempFile(".BIN");
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect();
                d.Files.Enqueue(Driver.TempFile(".BIN", image));
                d.Click("button72");
                d.Files.Enqueue(back);
                d.Click("button66");
            });
            Assert.Equal(image, File.ReadAllBytes(back));
        }

        [Fact]
        public void user_image_from_a_crpd_is_written_bit_reversed_and_read_back_as_stored()
        {
            var image = Driver.Pattern(1000);
            var back = Driver.TempFile(".BIN");
            Driver.Run(Driver.Shipped, d =>
            {
                // Connect(0) chooses the first scanned id, ERIS-0002.
                d.Connect(0);
                d.Files.Enqueue(Driver.TempFile(".crpd", image));
                d.Click("button71");
                Assert.Contains("now the camera works in the user image mode", d.Log);
                // The .crpd is stored bit-reversed at 0x2000000, yet button70 saves 6400 bytes
                // exactly as stored. The saved file therefore holds the reversed image followed by
                // the flash bytes after it.
                Assert.Equal(image.Select(Driver.Reverse), Driver.Slice(d.Camera.Flash, 0x2000000, 1000));
                d.Files.Enqueue(back);
                d.Click("button70");
                Assert.Equal(Driver.Slice(d.Camera.Flash, 0x2000000, 6400), File.ReadAllBytes(back));
            });
        }

        [Fact]
        public void user_image_on_sid_0x12_is_written_where_the_jump_goes()
        {
            var image = Driver.Pattern(1000);
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(2);
                d.Files.Enqueue(Driver.TempFile(".crpd", image));
                d.Click("button71");
                // On the SID 0x12 camera, the jump address written across registers 129 to 132 is
                // 0x40000, and the reversed image is stored there instead of at 0x2000000.
                Assert.Contains(0x40000u, d.Addresses(129, 132));
                Assert.Equal(image.Select(Driver.Reverse), Driver.Slice(d.Camera.Flash, 0x40000, 1000));
            });
        }

        [Fact]
        public void write_user_image_refuses_an_unknown_sid()
        {
            Driver.Run(Driver.Cameras("T35", T35), d =>
            {
                d.Connect();
                d.Files.Enqueue(Driver.TempFile(".crpd", Driver.Pattern(100)));
                // The T35 preset never sets register 206, so the SID reads 0x0. The upgrade stops
                // with this message and never takes the queued file.
                d.Click("button71");
                Assert.Equal("This camera does not support remote FPGA upgrade function.SID is 0x0", d.Log);
                Assert.Single(d.Files);
            });
        }

        [Fact]
        public void image_convert_drops_the_32_byte_header()
        {
            var rpd = Driver.Pattern(0x2000);
            var crpd = Driver.TempFile(".crpd");
            Driver.Run(Driver.Shipped, d =>
            {
                // button19 needs no camera and opens three dialogs in order: map file, source
                // .rpd, output .crpd. A map bound of 0xFFF yields 0x1000 bytes, taken after the
                // 32-byte header.
                d.Files.Enqueue(Driver.Map(0xFFF));
                d.Files.Enqueue(Driver.TempFile(".rpd", rpd));
                d.Files.Enqueue(crpd);
                d.Click("button19");
            });
            Assert.Equal(Driver.Slice(rpd, 32, 0x1000), File.ReadAllBytes(crpd));
        }

        [Fact]
        public void dual_config_reads_writes_selects_and_reconfigures()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(2);
                d.Get<TextBox>("textBoxDualConfigReadAddress").Text = "3";
                // Dual-config registers live in bank 1; a read at address 3 pulses register 184.
                d.Click("button101");
                Assert.Equal(new[] { 1, 0 }, d.Written(1, 184));
                d.Get<TextBox>("textBoxDualConfigWriteAddress").Text = "5";
                d.Get<TextBox>("textBoxDualConfigWriteData").Text = "12345678";
                d.Click("button102");
                d.Click("button104");
                d.Click("button103");
                d.Click("button105");
                // Only the order of values in each register is checked. Register 185 gets
                // addresses 3 and 5 then 1, 1, 0, 0. Register 183 gets the low data byte 0x78
                // first, and 180 gets the high byte 0x12 then zeros. Register 189 gets one 1 for
                // each of the five clicks.
                Assert.Equal(new[] { 3, 5, 1, 1, 0, 0 }, d.Written(1, 185));
                Assert.Equal(new[] { 0x78, 1, 3, 2, 1 }, d.Written(1, 183));
                Assert.Equal(new[] { 0x12, 0, 0, 0, 0 }, d.Written(1, 180));
                Assert.Equal(5, d.Written(1, 189).Count(v => v == 1));
            });
        }

        [Fact]
        public void ocf_control_register_reset_burst_status_and_command()
        {
            Driver.Run(Driver.Cameras("OCF", "1 209 0\n1 210 0\n1 211 0\n1 212 0x1D\n"), d =>
            {
                d.Connect();
                d.Get<TextBox>("textBoxOCFControlWriteAddress").Text = "1";
                // Data A1B2C3D4 is split big-endian across bank 1 registers 156 to 159 and
                // committed by a 1-then-0 pulse on register 168.
                d.Get<TextBox>("textBoxOCFControlWriteData").Text = "A1B2C3D4";
                d.Click("button2");
                Assert.Equal(new[] { 0xA1, 0xB2, 0xC3, 0xD4 }, Enumerable.Range(156, 4).Select(r => (int)d.Register(1, r)));
                Assert.Equal(new[] { 1, 0 }, d.Written(1, 168));
                // The read joins registers 209 to 212 into 0x0000001D and shows it without leading
                // zeros.
                d.Click("button3");
                Assert.Equal("1D", d.Get<TextBox>("textBoxOCFControlReadData").Text);
                // button6 writes 0 and then 1 to register 169, the reverse of the other pulses.
                // button7 writes a single 1 to register 163.
                d.Click("button6");
                Assert.Equal(new[] { 0, 1 }, d.Written(1, 169));
                d.Click("button7");
                Assert.Equal(new[] { 1 }, d.Written(1, 163));
                // Status 0x1D, binary 11101, becomes four flag names, each followed by two spaces,
                // a slash and two spaces, with the trailing separator kept.
                d.Click("button11");
                Assert.Equal("BUSY_ERASE  /  Read Successful  /  Write Successful  /  Erase Successful  /  ", d.Get<Label>("labelStatus").Text);
                // Sector 2 with the sector 5 protect box set builds the control word 0xF8200000.
                // That word is shown in textBox1 and written big-endian to registers 156 to 159.
                d.Get<TextBox>("textBoxSectorEraseAddress").Text = "2";
                d.Get<TextBox>("textBoxWriteProtectSector5").Text = "1";
                d.Click("button10");
                Assert.Equal("F8200000", d.Get<TextBox>("textBox1").Text);
                Assert.Equal(new[] { 0xF8, 0x20, 0, 0 }, Enumerable.Range(156, 4).Select(r => (int)d.Register(1, r)));
            });
        }

        [Fact]
        public void ocf_words_write_and_read_single_and_1024()
        {
            Driver.Run(Driver.Cameras("OCF", "1 205 0x12\n1 206 0x34\n1 207 0x56\n1 208 0x78\n"), d =>
            {
                d.Connect();
                // Address 10 lands in registers 160 to 162 as 00 00 10, and data CAFE lands in 156
                // to 159 as 00 00 CA FE, before the pulse on 165.
                d.Get<TextBox>("textBoxOCFWriteFlashAddress").Text = "10";
                d.Get<TextBox>("textBoxOCFWriteFlashData").Text = "CAFE";
                d.Click("button8");
                Assert.Equal(new[] { 0, 0, 0x10, 0, 0, 0xCA, 0xFE }, new[] { 160, 161, 162, 156, 157, 158, 159 }.Select(r => (int)d.Register(1, r)));
                Assert.Equal(new[] { 1, 0 }, d.Written(1, 165));
                d.Get<TextBox>("textBoxOCFReadFlashAddress").Text = "20";
                // The single read shows registers 205 to 208 joined as 12345678.
                d.Click("button9");
                Assert.Equal("12345678", d.Get<Button>("button9").Text);
                // button13 writes 1024 words, stepping address and data by 1, and logs each pair.
                // The last pair is 0x10 + 1023 = 0x40F and 0xCAFE + 1023 = 0xCEFD, and its 1024
                // pulses bring register 165 to 2050 writes.
                d.Click("button13");
                Assert.Contains("(10 CAFE) ", d.Log);
                Assert.Contains("(40F CEFD) ", d.Log);
                Assert.Equal(2 + 2048, d.Written(1, 165).Length);
                // button12 reads 1024 words from 0x20, logging each as 12345678 and a space. The
                // address registers end at 00 04 1F, that is 0x20 + 1023 = 0x41F.
                d.Click("button12");
                Assert.Equal(string.Concat(Enumerable.Repeat("12345678 ", 1024)), d.Log);
                Assert.Equal(0x04, d.Register(1, 161));
                Assert.Equal(0x1F, d.Register(1, 162));
            });
        }

        [Fact]
        public void ocf_64_byte_requests_write_and_read_back()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(2);
                d.Get<TextBox>("textBoxOCFWriteFlashAddress").Text = "100";
                d.Click("button15");
                d.Get<TextBox>("textBoxOCFReadFlashAddress").Text = "100";
                d.Click("button14");
                // button15 writes a 64-byte request at 0x100 and button14 reads it back. Each byte
                // is logged as a space and unpadded hex, so 0 to 63 appear as 0 through 3F.
                Assert.Equal(string.Concat(Enumerable.Range(0, 64).Select(i => " " + i.ToString("X"))), d.Log);
            });
        }

        [Fact]
        public void ocf_image_written_from_a_bjn_reads_back_the_same()
        {
            var image = Driver.Pattern(143360);
            var back = Driver.TempFile(".BJN");
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(2);
                d.Files.Enqueue(Driver.TempFile(".BJN", image));
                d.Click("button203");
                // The .BJN is stored unreversed from on-chip word 8192, byte offset 32768, and
                // button201 saves the same 143360 bytes back.
                Assert.Equal(image, Driver.Slice(d.Camera.OnChipFlash, 8192 * 4, 143360));
                d.Files.Enqueue(back);
                d.Click("button201");
            });
            Assert.Equal(image, File.ReadAllBytes(back));
        }

        [Fact]
        public void after_an_ocf_image_the_other_jobs_still_show_their_progress()
        {
            var image = Driver.TempFile(".BJN", Driver.Pattern(143360));
            var back = Driver.TempFile(".BIN");
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(2);
                d.Files.Enqueue(image);
                d.Click("button203");
                d.Files.Enqueue(back);
                d.Click("button70");
                // After the on-chip write and read, the user image read must still drive
                // progressBar1 to 99, and a later user upgrade through button1 must still end with
                // the user-mode message.
                Assert.Equal(99, d.Get<ProgressBar>("progressBar1").Value);
                d.Files.Enqueue(Driver.TempFile(".BJN"));
                d.Click("button201");
                d.Files.Enqueue(Driver.TempFile(".bin", Driver.Pattern(256 * 1024)));
                d.Click("button1");
                Assert.Contains("now the camera works in the user image mode", d.Log);
            });
        }
    }
}
