using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Microsoft.Win32;
using Nevron.UI.WinForm.Controls;
using Xunit;
using static ProgramRelayFBD.Tests.SchemeEditorJobsTests;

namespace ProgramRelayFBD.Tests
{
    public class CommandsJobsTests
    {
        /// <summary>
        /// The language item lists the languages; German chosen is written to the user's key and
        /// the restart is offered, and the next start runs in German with its item checked.
        /// </summary>
        [Fact]
        public void ALanguageChosenInTheMenuIsTheLanguageOfTheNextStart()
        {
            NCommand Language(PresentationLayer.Form1 form, string context) => Field<NCommand>(form, "commandLanguages").Commands.Cast<NCommand>()
                .Single(command => command.Properties.Text == Field<NCommandContext>(form, context).Properties.Text);
            CultureInfo[] cultures = null;
            try
            {
                MainWindow.Run(job: (kernel, form) =>
                {
                    cultures = new[] { Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture };
                    Assert.True(Field<NCommand>(form, "commandLanguages").Properties.Visible);
                    Language(form, "menuGer").PerformClick();
                    Assert.Equal("de-DE", Registry.GetValue(NativeMethods.KeyUserData, "language", null));
                    Assert.Contains(string.Format(Properties.Resources.RestartAppOnSettingsChangesTemplate, Brand.Current.AppTitle),
                        Assert.Single(MainWindow.Messages));
                    return Task.CompletedTask;
                });
                MainWindow.Run(job: (kernel, form) =>
                {
                    try
                    {
                        Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
                        Assert.True(Language(form, "menuGer").Checked);
                        Assert.False(Language(form, "menuRus").Checked);
                    }
                    finally
                    {
                        Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = cultures[0];
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = cultures[1];
                    }
                    return Task.CompletedTask;
                });
            }
            finally
            {
                Registry.CurrentUser.OpenSubKey(NativeMethods.KeyUserData.Substring(Registry.CurrentUser.Name.Length + 1), true)?.DeleteValue("language", false);
            }
        }
    }
}
