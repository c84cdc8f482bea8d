/*
 * Covers startup, scanning, connecting and disconnecting. The window opens with only the Update
 * Ctrl tab, and a scan fills comboBox2 with camera ids. Choosing an id connects and logs whether
 * the board supports remote upgrade, and DisConnection closes the camera.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SdkDemo08.Tests
{
    public class StartTests
    {
        [Fact]
        public void window_opens_with_its_icon_and_only_the_update_tab()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                Assert.NotNull(d.Form.Icon);
                var tabs = d.Get<TabControl>("Tab").TabPages.Cast<TabPage>().Select(p => p.Text);
                Assert.Equal(new[] { "Update Ctrl" }, tabs);
            });
        }

        [Fact]
        public void scan_lists_every_camera_id()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Click("Connection");
                // Ids carry trailing NUL characters, which are trimmed before comparing; the scan
                // order puts ERIS first.
                var ids = d.Get<ComboBox>("comboBox2").Items.Cast<string>().Select(i => i.TrimEnd('\0'));
                Assert.Equal(new[] { "ERIS-0002", "T35-0001", "TITAN-0003" }, ids);
                Assert.Equal(new[] { "SCAN DONE" }, d.Messages);
            });
        }
    
        [Fact]
        public void choosing_an_id_connects_and_reads_board_type_and_sid()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect(1);
                // Connecting renames the Connection button to the chosen id.
                Assert.Equal("T35-0001", d.Get<Button>("Connection").Text.TrimEnd('\0'));
                Assert.Contains("This camera support the remote upgrade function. SID is 0x0. board type is 0x4.", d.Log);
                // Picking index 0 connects again, this time to ERIS, and adds a second connect
                // success message.
                d.Get<ComboBox>("comboBox2").SelectedIndex = 0;
                Assert.Contains("This camera support the remote upgrade function. SID is 0x20. board type is 0x2.", d.Log);
                Assert.Equal(new[] { "SCAN DONE", "connect success", "connect success" }, d.Messages);
            });
        }

        [Fact]
        public void an_altera_board_with_another_sid_is_not_upgradable()
        {
            // Board type 1 with SID 0x10 is reported as not supporting remote upgrade.
            Driver.Run(Driver.Cameras("OLD-1", "0 204 1\n0 206 0x10\n"), d =>
            {
                d.Connect();
                Assert.Contains("This camera does not support remote upgrade function. SID is 0x10. board type is 0x1.", d.Log);
            });
        }

        [Fact]
        public void disconnect_closes_the_camera()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                d.Connect();
                d.Click("DisConnection");
                // Disconnecting clears the camera and leaves the log empty.
                Assert.Null(d.Camera);
                Assert.Equal("success", d.Messages.Last());
                Assert.Equal("", d.Log);
            });
        }

        [Fact]
        public void disconnect_without_a_camera_says_so()
        {
            Driver.Run(Driver.Shipped, d =>
            {
                // With no camera, the no-connection message is the only one shown.
                d.Click("DisConnection");
                Assert.Equal(new[] { "no camera connection" }, d.Messages);
            });
        }
    }
}
