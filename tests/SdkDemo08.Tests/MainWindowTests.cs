/*
 * Exercises the main update controls: version and FPGA state reads, user, factory and MAX10 image
 * upgrades, jumps between images, clearing the log, and showing the debug tabs. Each test uses
 * either the shipped cameras, picked by scan index (0 for ERIS, 1 for T35, 2 for TITAN), or one
 * camera built from a preset. It then checks log text, register history, or where the image bytes
 * land in the simulated flash. Log assertions pin exact wording and letter case, because each
 * board path writes its own message.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SdkDemo08.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// These presets describe cameras left on their factory image. Register 204 sets the board
        /// type and 206 the SID, and TitanFactory also fills bank 1 registers 209 to 212.
        /// </summary>
        const string T35Factory = "0 200 22\n0 203 0x05\n0 204 4\n";
        const string ErisFactory = "0 200 22\n0 203 0x05\n0 204 2\n0 206 0x20\n";
        const string TitanFactory = "0 200 21\n0 203 0x03\n0 204 1\n0 206 0x12\n1 209 0x3F\n1 210 0xFF\n1 211 0xFF\n1 212 0xFF\n";
        /// <summary>
        /// The 32 MiB .rpd is created once, on first use, and shared by every test that asks for
        /// it.
        /// </summary>
        static readonly Lazy<string> ErisImage = new Lazy<string>(() => Driver.TempFile(".rpd", Driver.Pattern(32 * 1024 * 1024)));

        [Fact]
        public void read_version_logs_date_version_board_temperature_and_boot_mode()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(0);
                foreach (var button in new[] { "button16", "button61" })
                {
                    // button245 clears the log before each button, so each pass proves that button
                    // logged the five lines itself.
                    d.Click("button245");
                    d.Click(button);
                    Assert.Contains("Transmission board data : 22-9-5", d.Log);
                    Assert.Contains("Transmission board version : 133-3", d.Log);
                    Assert.Contains("Transmission board board type  : 2", d.Log);
                    Assert.Contains("Transmission board temperature   : 44", d.Log);
                    Assert.Contains("The camera was boot on the user firmware image mode", d.Log);
                }
            });
        }

        [Fact]
        public void a_t35_on_its_factory_image_shows_no_temperature()
        {
            // With 0xCA in register 208, the T35 reports the factory boot mode and logs no
            // temperature line.
            Driver.Run(Driver.Cameras("T35-F", T35Factory + "0 208 0xCA\n"), d =>
            {
                d.Connect();
                d.Click("button16");
                Assert.Contains("The camera was boot on the factory firmware image mode", d.Log);
                Assert.DoesNotContain("temperature", d.Log);
            });
        }

        [Fact]
        public void read_max10_version_shows_bank1_registers_on_the_button()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(0);
                d.Click("button17");
                // Both buttons show the same bank 1 version text as their own captions.
                d.Click("button100");
                Assert.Equal("22-6-30-130", d.Get<Button>("button17").Text);
                Assert.Equal("22-6-30-130", d.Get<Button>("button100").Text);
            });
        }

        [Fact]
        public void upgrade_user_on_a_t35_writes_the_bin_at_1MiB()
        {
            var image = Driver.Pattern(5000);
            Driver.Run(Driver.Shipped, d =>
            {
                // Connect(1) is the T35: its .BIN lands unreversed at 0x100000, and register 0x59
                // is left at 1.
                d.Connect(1);
                d.Files.Enqueue(Driver.TempFile(".BIN", image));
                d.Click("button1");
                Assert.Contains("Now the camera works in the user image mode", d.Log);
                Assert.Equal(image, Driver.Slice(d.Camera.Flash, 0x100000, image.Length));
                Assert.Equal(1, d.Register(0, 0x59));
            });
        }

        [Fact]
        public void upgrade_user_on_eris_writes_the_rpd_bit_reversed_without_its_header_at_32MiB()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(0);
                // Map(0xFFFF) limits the copy to 0x10000 bytes, taken after the 32-byte header and
                // stored bit-reversed at 0x2000000.
                d.Files.Enqueue(Driver.Map(0xFFFF));
                d.Files.Enqueue(ErisImage.Value);
                d.Click("button1");
                Assert.Contains("Now the camera works in the user image mode", d.Log);
                var file = File.ReadAllBytes(ErisImage.Value);
                var expected = Driver.Slice(file, 32, 0x10000).Select(Driver.Reverse).ToArray();
                Assert.Equal(expected, Driver.Slice(d.Camera.Flash, 0x2000000, 0x10000));
            });
        }

        [Fact]
        public void upgrade_user_on_titan_writes_the_rpd_bit_reversed_at_256KiB()
        {
            var image = Driver.Pattern(256 * 1024);
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(2);
                d.Files.Enqueue(Driver.TempFile(".rpd", image));
                // TITAN keeps the whole .rpd, header included, and stores it bit-reversed at
                // 0x40000. Its message starts in lower case, unlike the T35 and ERIS messages.
                d.Click("button1");
                Assert.Contains("now the camera works in the user image mode", d.Log);
                Assert.Equal(image.Select(Driver.Reverse).ToArray(), Driver.Slice(d.Camera.Flash, 0x40000, image.Length));
            });
        }

        [Fact]
        public void a_camera_still_on_its_factory_image_fails_the_check_after_bounded_retries()
        {
            // Each case runs a fresh factory-image camera and counts "looks not right" as the
            // number of split pieces minus one. Both boards must give up after exactly 4 checks
            // and then log the failure.
            foreach (var (camera, files, tries) in new[]
            {
                (T35Factory, new[] { Driver.TempFile(".BIN", Driver.Pattern(100)) }, 4),
                (ErisFactory, new[] { Driver.Map(0xFF), ErisImage.Value }, 4),
            })
                Driver.Run(Driver.Cameras("CAM", camera), d =>
                {
                    d.Connect();
                    foreach (var file in files) d.Files.Enqueue(file);
                    d.Click("button1");
                    Assert.Equal(tries, d.Log.Split(new[] { "looks not right" }, StringSplitOptions.None).Length - 1);
                    Assert.Contains("he upgrade is failur", d.Log);
                });
        }

        [Fact]
        public void a_t35_that_refuses_remote_upgrade_is_left_alone()
        {
            var image = Driver.TempFile(".BIN", Driver.Pattern(100));
            Driver.Run(Driver.Cameras("T35", "0 204 4\n0 206 0x02\n"), d =>
            {
                // Register 206 at 0x02 on a T35 stops the upgrade with the STATE message (double
                // space included) and leaves the queued file untaken.
                d.Connect();
                d.Files.Enqueue(image);
                d.Click("button1");
                Assert.Contains("This camera does not support remote  upgrade function.STATE is 0x2", d.Log);
                Assert.Single(d.Files);
            });
        }

        [Fact]
        public void upgrade_factory_writes_titan_and_eris_images_at_0()
        {
            var titan = Driver.Pattern(256 * 1024);
            Driver.Run(Driver.Cameras("TITAN", TitanFactory), d =>
            {
                // TITAN's factory .bin lands unreversed at 0. ERIS instead keeps its header: the
                // first 0x1000 bytes of the .rpd, from offset 0 as the map bound 0xFFF allows, are
                // stored bit-reversed.
                d.Connect();
                d.Files.Enqueue(Driver.TempFile(".bin", titan));
                d.Click("button26");
                Assert.Contains("now the camera works in the factory image mode", d.Log);
                Assert.Equal(titan, Driver.Slice(d.Camera.Flash, 0, titan.Length));
            });
            Driver.Run(Driver.Cameras("ERIS", ErisFactory), d =>
            {
                d.Connect();
                d.Files.Enqueue(Driver.Map(0xFFF));
                d.Files.Enqueue(ErisImage.Value);
                d.Click("button26");
                Assert.Contains("Now the camera works in the factory image mode", d.Log);
                var expected = Driver.Slice(File.ReadAllBytes(ErisImage.Value), 0, 0x1000).Select(Driver.Reverse).ToArray();
                Assert.Equal(expected, Driver.Slice(d.Camera.Flash, 0, 0x1000));
            });
        }

        [Fact]
        public void upgrade_factory_refuses_a_t35()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(1);
                d.Click("button26");
                Assert.Contains("T35  Factory image upgrade is not supported!", d.Log);
                // The refusal opens no dialog, and register 89 still receives 0 then 1.
                Assert.Empty(d.Files);
                Assert.Equal(new[] { 0, 1 }, d.Written(0, 89));
            });
        }

        [Fact]
        public void upgrade_max10_writes_the_rpd_bit_reversed_into_words_8192_to_44031()
        {
            // 143360 bytes are 35840 words, so the image fills words 8192 to 44031, and the byte
            // at word 44032 stays 0xFF.
            var image = Driver.Pattern(143360);
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(2);
                d.Files.Enqueue(Driver.TempFile(".rpd", image));
                d.Click("button300");
                Assert.Contains("Found MAX10 remote update module. This camera can be upgraded", d.Log);
                Assert.Contains("The current user firmware version in this camera:   22-3-18-132", d.Log);
                Assert.EndsWith("22-3-18-132\nplease compare if the date in filename the same with the date read from hardware. if they are same it shows the upgrade successed", d.Log);
                Assert.Equal(image.Select(Driver.Reverse).ToArray(), Driver.Slice(d.Camera.OnChipFlash, 8192 * 4, image.Length));
                Assert.Equal(0xFF, d.Camera.OnChipFlash[44032 * 4]);
                var upper = Driver.Pattern(143360).Reverse().ToArray();
                // A second upload, with the upper-case .RPD extension and reversed contents,
                // overwrites the same words.
                d.Files.Enqueue(Driver.TempFile(".RPD", upper));
                d.Click("button300");
                Assert.Equal(upper.Select(Driver.Reverse).ToArray(), Driver.Slice(d.Camera.OnChipFlash, 8192 * 4, upper.Length));
            });
        }

        [Fact]
        public void upgrade_max10_stops_without_the_remote_update_module()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(1);
                // The T35 has no such module, so this message ends the log and no file dialog
                // opens.
                d.Click("button300");
                Assert.EndsWith("No Found MAX10 remote update module. This camera can't be upgraded\n", d.Log);
                Assert.Empty(d.Files);
            });
        }

        [Fact]
        public void jumps_to_the_user_or_factory_image_and_logs_the_version()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(0);
                // button21 jumps to the user image at 0x2000000 and button20 to the factory image
                // at 0x20, each pulsing register 136 with 1 then 0.
                d.Click("button21");
                Assert.Contains(0x2000000u, d.Addresses(129, 132));
                Assert.Contains("Transmission board data : 22-9-5", d.Log);
                d.Click("button20");
                Assert.Contains(0x20u, d.Addresses(129, 132));
                Assert.Equal(new[] { 1, 0, 1, 0 }, d.Written(0, 136));
            });
        }

        [Fact]
        public void a_t35_jumps_through_its_own_parameter()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(1);
                d.Click("button21");
                d.Click("button20");
                // The T35 jump writes 1 then 0 to register 133 and leaves a bare 1 on register 136
                // for each jump, unlike the pulse on ERIS.
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 133));
                Assert.Equal(new[] { 1, 1 }, d.Written(0, 136));
                Assert.Contains("Transmission board board type  : 4", d.Log);
            });
        }

        [Fact]
        public void read_fpga_state_logs_t35_registers_or_the_temperature()
        {
            Driver.Run(Driver.Cameras("T35", "0 204 4\n0 52 0xC1\n0 53 0x0A\n"), d =>
            {
                d.Connect();
                d.Click("button27");
                // T35 state registers 52 and 53 are logged in lower-case unpadded hex (0xC1 as c1,
                // 0x0A as a), followed by the bit legends.
                Assert.Contains("************fpga_state1: c1***************** ", d.Log);
                Assert.Contains("************fpga_state2: a***************** ", d.Log);
                Assert.Contains("fpga_state1[0]:init_done_flag", d.Log);
            });
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(0);
                d.Click("button27");
                // On ERIS the same button logs only the temperature, ending the log with CR LF.
                Assert.EndsWith("\nTransmission board temperature   : 44\r\n", d.Log);
            });
        }

        [Fact]
        public void clear_information_empties_the_log()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                // button245 and button23 both empty the log, whatever text it held.
                foreach (var button in new[] { "button245", "button23" })
                {
                    d.Get<RichTextBox>("richTextBox1").Text = "old";
                    d.Click(button);
                    Assert.Equal("", d.Log);
                }
            });
        }

        [Fact]
        public void show_debug_windows_shows_and_hides_the_four_debug_tabs()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                var tabs = d.Get<TabControl>("Tab");
                // Checking adds the four debug tabs after Update Ctrl, in this order; unchecking
                // removes them all again.
                d.Get<CheckBox>("checkBox1").Checked = true;
                Assert.Equal(new[] { "Update Ctrl", "FlashCtrl", "MAX10 DUALCONFIG", "MAX10 OnChipFlash", "debugupdata" },
                    tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                d.Get<CheckBox>("checkBox1").Checked = false;
                Assert.Equal(new[] { "Update Ctrl" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
            });
        }
    }
}
