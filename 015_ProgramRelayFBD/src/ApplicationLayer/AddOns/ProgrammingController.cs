/*
 * Performs programming by publishing events rather than transferring to a device. It reads the
 * frames stream and lets the loader write its configuration through a DeviceCommunication that
 * publishes each write. It then sends LOAD and publishes build completion with the frame bytes.
 */
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer.AddOns
{
    public sealed class ProgrammingController : IProgrammingController
    {
        private readonly IEventAggregator _eventAggregator;

        public ProgrammingController(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public Task<bool> Programming(Stream framesStream, IDeviceLoader configurationLoader, IMessageStreamOut errorStreamOut)
        {
            // The stream must report a Length and allow seeking, since it is rewound to the start
            // before the single Read call.
            var bytes = new byte[framesStream.Length];
            framesStream.Position = 0;
            framesStream.Read(bytes, 0, bytes.Length);
            var value = 0;
            var deviceCommunication = new DeviceCommunication(_eventAggregator);
            configurationLoader.WriteConfigurationWithoutProtectionParameter(ref value, deviceCommunication, CancellationToken.None);
            deviceCommunication.SendLoadCmd();
            _eventAggregator.Publish(new BuildProcessCompletedEvent(bytes));
            // Always reports success as an already completed task.
            return Task.FromResult(true);
        }
    }
}
