/*
 * Drives the real-time clock screen through a fake device host. Each test opens the
 * RealTimeClockView screen and reads the device clock into the date and time pickers. It then
 * changes the pickers, the zone list or the sync boxes, writes back, and checks the clock, zone
 * and messages the host ended up with. Read and Write click a button and block until the screen
 * signals the operation is done, so the assertions run after it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using PasswordModule.Tests;
using RealTimeClockModule.DomainLayer;
using Xunit;

namespace RealTimeClockModule.Tests
{
    public class RealTimeClockModuleTests
    {
        /// <summary>
        /// Zones are picked from the machine's own zone list by base offset, so the tests need
        /// zones at UTC+3 and UTC+5 to exist; First throws otherwise, and which zone of that offset
        /// is taken follows the system list order.
        /// </summary>
        private static readonly TimeZoneInfo UtcPlus3 = ZoneWithOffset(3);
        private static readonly TimeZoneInfo UtcPlus5 = ZoneWithOffset(5);

        /// <summary>
        /// Only BaseUtcOffset is matched, so daylight-saving rules of the chosen zone play no part
        /// in the choice.
        /// </summary>
        private static TimeZoneInfo ZoneWithOffset(int hours) =>
            TimeZoneInfo.GetSystemTimeZones().First(zone => zone.BaseUtcOffset == TimeSpan.FromHours(hours));

        private static PluginScreen Show(DeviceClockHost host) =>
            PluginScreen.Show<IDateTimeContainerHost>(host, "RealTimeClockView");

        /// <summary>
        /// The screen splits one value across two pickers, so the date part of one is joined with
        /// the time of day of the other to get the value the screen shows.
        /// </summary>
        private static DateTime Shown(PluginScreen screen) =>
            screen.Find<DateTimePicker>("datePicker").Value.Date.Add(screen.Find<DateTimePicker>("timePicker").Value.TimeOfDay);

        private static void Read(PluginScreen screen)
        {
            screen.Click("nButtonRead");
            // The button being enabled again is taken as the end of the read.
            screen.WaitUntil(() => screen.Find<Button>("nButtonRead").Enabled);
        }

        private static void Write(PluginScreen screen, DeviceClockHost host)
        {
            // The write counter is captured before the click so the wait can tell this write apart
            // from any earlier one.
            var writes = host.Writes;
            screen.Click("nButtonWrite");
            screen.WaitUntil(() => host.Writes > writes && screen.Find<Button>("nButtonWrite").Enabled);
        }

        [Fact]
        public void Read_ShowsTheDeviceClock()
        {
            var host = new DeviceClockHost(new RealDateTime(new DateTime(2031, 2, 3, 4, 5, 6), UtcPlus3));
            using (var screen = Show(host))
            {
                Read(screen);

                Assert.Equal(new DateTime(2031, 2, 3, 4, 5, 6), Shown(screen));
                // After a read the zone list selects the device's zone, and with date-time sync
                // off the zone list stays enabled.
                Assert.Equal(UtcPlus3, screen.Find<ComboBox>("nComboBoxTimeZones").SelectedItem);
                Assert.False(screen.Find<CheckBox>("nCheckBoxDateTimeSync").Checked);
                Assert.True(screen.Find<ComboBox>("nComboBoxTimeZones").Enabled);
            }
        }

        [Fact]
        public void WrittenDateTimeAndZone_ReachTheDevice()
        {
            var host = new DeviceClockHost(new RealDateTime(new DateTime(2031, 2, 3, 12, 0, 0), UtcPlus3));
            using (var screen = Show(host))
            {
                Read(screen);
                screen.Find<ComboBox>("nComboBoxTimeZones").SelectedItem = UtcPlus5;
                // Switching from UTC+3 to UTC+5 moves the shown time by the 2-hour difference, so
                // 12:00 becomes 14:00.
                Assert.Equal(new DateTime(2031, 2, 3, 14, 0, 0), Shown(screen));

                screen.Find<DateTimePicker>("datePicker").Value = new DateTime(2032, 7, 8);
                Write(screen, host);

                // Only the date was changed after the zone switch, so the written value keeps the
                // shifted 14:00 with the new date.
                Assert.Equal(new DateTime(2032, 7, 8, 14, 0, 0), host.Clock.Date);
                Assert.Equal(UtcPlus5, host.Clock.TimeZone);
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void AZoneChosenWithTheSameOffset_ReachesTheDeviceWithTheTimeUnshifted()
        {
            // A second zone with the same base offset as UTC+3 but a different identity; First
            // throws if the machine has none.
            var other = TimeZoneInfo.GetSystemTimeZones().First(zone => zone.BaseUtcOffset == UtcPlus3.BaseUtcOffset && !zone.Equals(UtcPlus3));
            var host = new DeviceClockHost(new RealDateTime(new DateTime(2031, 2, 3, 12, 0, 0), UtcPlus3));
            using (var screen = Show(host))
            {
                Read(screen);
                screen.Find<ComboBox>("nComboBoxTimeZones").SelectedItem = other;
                Write(screen, host);

                // Equal offsets mean no shift, so 12:00 is written unchanged while the zone
                // identity still changes.
                Assert.Equal(new DateTime(2031, 2, 3, 12, 0, 0), host.Clock.Date);
                Assert.Equal(other.Id, host.Clock.TimeZone.Id);
            }
        }

        [Fact]
        public void Sync_FollowsTheComputersClock()
        {
            var host = new DeviceClockHost(new RealDateTime(new DateTime(2031, 2, 3, 12, 0, 0), UtcPlus3));
            using (var screen = Show(host))
            {
                Read(screen);
                screen.Find<CheckBox>("nCheckBoxDateTimeSync").Checked = true;
                screen.Find<CheckBox>("nCheckBoxTimeZoneSync").Checked = true;

                // The first wait proves the pickers jumped to the computer's clock, within 2
                // seconds.
                screen.WaitUntil(() => Math.Abs((Shown(screen) - DateTime.Now).TotalSeconds) < 2);
                var shown = Shown(screen);
                // The second wait proves they keep ticking forward rather than copying the time
                // once.
                screen.WaitUntil(() => Shown(screen) > shown);
                Write(screen, host);

                // The written time is allowed 3 seconds either side of now to cover the waits
                // between showing and writing.
                Assert.InRange((host.Clock.Date - DateTime.Now).TotalSeconds, -3, 3);
                Assert.Equal(TimeZoneInfo.Local, host.Clock.TimeZone);
            }
        }

        [Fact]
        public void FailedReadOrWrite_IsReportedThroughTheHost()
        {
            var device = new RealDateTime(new DateTime(2031, 2, 3, 12, 0, 0), UtcPlus3);
            // Both operations fail, so the only visible effects are the messages the screen hands
            // to the host.
            var host = new DeviceClockHost(device)
            {
                ReadFailure = new DeviceOfflineException(),
                WriteFailure = new InvalidOperationException("Порт занят")
            };
            using (var screen = Show(host))
            {
                Read(screen);
                Write(screen, host);

                // The offline failure from the read is turned into a fixed message, while the
                // write failure's own message is passed through as is, in call order.
                Assert.Equal(new[]
                {
                    "Невозможно считать дату и время. Не установлено соединение с прибором.",
                    "Порт занят"
                }, host.Messages);
                // A failed write leaves the host holding the very same clock object it started
                // with.
                Assert.Same(device, host.Clock);
            }
        }

        [Fact]
        public void ClosedScreen_StopsFollowingTheComputersClock()
        {
            var screen = Show(new DeviceClockHost(new RealDateTime(new DateTime(2031, 2, 3, 12, 0, 0), UtcPlus3)));
            // The model is taken before disposing so it can still be changed after the screen is
            // gone.
            var model = (DateTimeSettingsModel)screen.Node.ParamsContainer.GetModelInfo();
            screen.Dispose();
            model.DateTime = new DateTime(2031, 2, 3, 12, 0, 0);

            // Pumps the message loop for 1.5 seconds so that any timer still tied to the closed
            // screen would get a chance to run and overwrite the model.
            for (var until = DateTime.UtcNow.AddSeconds(1.5); DateTime.UtcNow < until; System.Threading.Thread.Sleep(10))
                Application.DoEvents();
            Assert.Equal(new DateTime(2031, 2, 3, 12, 0, 0), model.DateTime);
        }
    }
}
