using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Nevron.UI.WinForm.Controls;

namespace RealTimeClockModule.Tests
{
    /// <summary>
    /// The program's clock host over a device whose clock is a value in memory; messages are
    /// recorded instead of shown.
    /// </summary>
    public sealed class DeviceClockHost : IDateTimeContainerHost
    {
        public DeviceClockHost(RealDateTime clock)
        {
            Clock = clock;
        }

        public RealDateTime Clock { get; private set; }

        public Exception ReadFailure { get; set; }

        public Exception WriteFailure { get; set; }

        public int Writes { get; private set; }

        public List<string> Messages { get; } = new List<string>();

        public Task<RealDateTime> ReadDateTimeAsync()
        {
            if (ReadFailure != null)
                throw ReadFailure;
            return Task.FromResult(Clock);
        }

        public Task WriteDateTimeAsync(RealDateTime realDateTime)
        {
            Writes++;
            if (WriteFailure != null)
                throw WriteFailure;
            Clock = realDateTime;
            return Task.CompletedTask;
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null,
            IHyperLinkProcessor hyperLinkProcessor = null, string footer = null)
        {
            Messages.Add(text);
            return DialogResult.OK;
        }

        public void ShowNotification(string title, string message, Image image) => Messages.Add(message);

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null) => Messages.Add(exception.Message);

        public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => Array.Empty<NCommand>();
    }
}
