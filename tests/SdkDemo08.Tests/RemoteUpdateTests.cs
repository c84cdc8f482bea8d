/*
 * Checks the remote update tab on the TITAN camera: the register writes each button makes in
 * registers 129 to 139, and the CRC logged by button22.
 */
using System.Windows.Forms;
using Xunit;

namespace SdkDemo08.Tests
{
    public class RemoteUpdateTests
    {
        [Fact]
        public void remote_update_buttons_drive_registers_129_to_139()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(2);
                d.Click("button55");
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 137));
                foreach (var button in new[] { "button56", "button57", "button62", "button58" })
                    d.Click(button);
                // The four buttons write addresses 1, 0x2000000, 0x20 and 0 across registers 129
                // to 132, codes 5, 4, 4, 3 on register 133, and one pulse each on register 139.
                Assert.Equal(new uint[] { 1, 0x2000000, 0x20, 0 }, d.Addresses(129, 132));
                Assert.Equal(new[] { 5, 4, 4, 3 }, d.Written(0, 133));
                Assert.Equal(new[] { 1, 0, 1, 0, 1, 0, 1, 0 }, d.Written(0, 139));
                d.Click("button59");
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 136));
                d.Get<TextBox>("textBoxRemoteUpdateReadIndex").Text = "12";
                d.Get<TextBox>("textBoxRemoteUpdateReadSource").Text = "10";
                d.Click("button60");
                // Index and source are read as decimal, so 12 and 10 go straight into registers
                // 133 and 135.
                Assert.Equal(12, d.Register(0, 133));
                Assert.Equal(10, d.Register(0, 135));
                Assert.Equal(new[] { 1, 0 }, d.Written(0, 134));
            });
        }

        [Fact]
        public void crc_logs_the_crc16_of_three_words()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                // Runs without connecting; the CRC is logged as four hex digits.
                d.Click("button22");
                Assert.Equal("The crc_value is :7F94\r\n", d.Log);
            });
        }
    }
}
