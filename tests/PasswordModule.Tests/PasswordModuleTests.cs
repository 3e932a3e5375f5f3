/*
 * Drives the password module's views through PluginScreen against a DevicePasswordHost. The
 * device's state picks the first view, and button clicks run the module's calls. WaitUntil pumps
 * messages until the expected control or password appears. Each test then checks the host's
 * password, its notifications and the messages it showed.
 */
using System;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using PasswordModule.Properties;
using Xunit;

namespace PasswordModule.Tests
{
    public class PasswordModuleTests
    {
        /// <summary>
        /// Composes the module named PasswordView, with the host exported as
        /// IPasswordConteinerHost.
        /// </summary>
        private static PluginScreen Show(DevicePasswordHost host) =>
            PluginScreen.Show<IPasswordConteinerHost>(host, "PasswordView");

        /// <summary>
        /// Setting Text raises TextChanged as typing does, so the module can enable or disable its
        /// buttons.
        /// </summary>
        private static void Type(PluginScreen screen, string boxName, string text) => screen.Find<TextBox>(boxName).Text = text;

        [Fact]
        public void DeviceWithoutPassword_GetsNewPasswordView_AndTheEnteredPasswordIsWritten()
        {
            var host = new DevicePasswordHost(string.Empty);
            using (var screen = Show(host))
            {
                // The device's state is read asynchronously, so the test waits for the
                // new-password view to appear.
                screen.WaitUntil(() => screen.Has("WriteButton"));
                Type(screen, "NewPasswordBox", "1234");
                Type(screen, "ConfirmPasswordBox", "123");
                // Write stays disabled while the confirmation differs from the new password.
                Assert.False(screen.Find<Button>("WriteButton").Enabled);

                Type(screen, "ConfirmPasswordBox", "1234");
                screen.Click("WriteButton");

                screen.WaitUntil(() => screen.Has("ChangeButton"));
                Assert.Equal("1234", host.Password);
                Assert.Equal(new[] { Resources.PasswordCreated }, host.Notifications);
            }
        }

        [Fact]
        public void ProtectedDevice_GetsChangeOrReset()
        {
            var host = new DevicePasswordHost("1234");
            using (var screen = Show(host))
            {
                screen.WaitUntil(() => screen.Has("ChangeButton"));
                Type(screen, "OldPasswordBox", "1234");
                Type(screen, "NewPasswordBox", "5678");
                Type(screen, "ConfirmPasswordBox", "5678");
                screen.Click("ChangeButton");

                // Waits on the stored password, since the change view is already on screen before
                // the change completes.
                screen.WaitUntil(() => host.Password == "5678");
                Type(screen, "ResetPasswordBox", "5678");
                screen.Click("ResetButton");

                screen.WaitUntil(() => screen.Has("WriteButton"));
                Assert.Equal(string.Empty, host.Password);
                Assert.Equal(new[] { Resources.PasswordChanged, Resources.PasswordReset }, host.Notifications);
                // Both successes end up only in notifications; no message is shown.
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void FailedRead_ShowsRetryView_AndRetryReadsAgain()
        {
            var host = new DevicePasswordHost(string.Empty);
            // The first read fails with DeviceOfflineException and the second with another
            // exception; only the second one's text is expected as a message.
            host.ReadFailures.Enqueue(new DeviceOfflineException());
            host.ReadFailures.Enqueue(new InvalidOperationException("Порт занят"));
            using (var screen = Show(host))
            {
                screen.WaitUntil(() => screen.Has("RetryButton"));
                Assert.Empty(host.Messages);

                screen.Click("RetryButton");
                // Reads = 2 means the retry has hit the second queued failure, and the retry view
                // stays.
                screen.WaitUntil(() => host.Reads == 2);
                Assert.True(screen.Has("RetryButton"));
                Assert.Equal(new[] { "Порт занят" }, host.Messages);

                screen.Click("RetryButton");
                screen.WaitUntil(() => screen.Has("WriteButton"));
                // The third read finds no failure queued and an empty password, so the
                // new-password view appears.
                Assert.Equal(3, host.Reads);
            }
        }

        [Fact]
        public void WrongOldPassword_ShowsItsMessage_AndNothingIsWritten()
        {
            var host = new DevicePasswordHost("1234");
            using (var screen = Show(host))
            {
                screen.WaitUntil(() => screen.Has("ChangeButton"));
                // Kept so the test can show below that the failed change did not replace the view.
                var view = screen.Find<Control>("ChangePasswordView");
                Type(screen, "OldPasswordBox", "0000");
                Type(screen, "NewPasswordBox", "5678");
                Type(screen, "ConfirmPasswordBox", "5678");
                screen.Click("ChangeButton");

                screen.WaitUntil(() => host.Messages.Count == 1);
                // StartsWith, because the message may continue after the old-password text.
                Assert.StartsWith(Resources.OldPasswordIncorrectBold, host.Messages[0]);
                Assert.Equal("1234", host.Password);
                Assert.Empty(host.Notifications);
                Assert.Same(view, screen.Find<Control>("ChangePasswordView"));
                Assert.True(screen.Find<Button>("ResetButton").Enabled);
            }
        }

        [Fact]
        public void WrongResetPassword_LeavesChangeDisabledWhileItsBoxesAreEmpty()
        {
            var host = new DevicePasswordHost("1234");
            using (var screen = Show(host))
            {
                screen.WaitUntil(() => screen.Has("ChangeButton"));
                Type(screen, "ResetPasswordBox", "0000");
                screen.Click("ResetButton");

                screen.WaitUntil(() => host.Messages.Count == 1);
                Assert.Equal("1234", host.Password);
                // Change stays disabled because its boxes were never filled.
                Assert.False(screen.Find<Button>("ChangeButton").Enabled);
            }
        }
    }
}
