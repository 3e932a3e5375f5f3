/*
 * Turns loader requests into published events instead of talking to a port. Parameter writes, the
 * LOAD command and value checks each become an event carrying the parameter's hash, name, index,
 * type and failure text. The port and loader-version members throw NotSupportedException, so
 * callers can use only the event-based operations.
 */
using System;
using System.Collections.Generic;
using CommandProcessor;
using ProgramRelayFbd.Messages.Events;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.AddOns
{
    public sealed class DeviceCommunication : IDeviceCommunication
    {
        private readonly IEventAggregator _eventAggregator;

        public DeviceCommunication(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        }
        
        /// <summary>
        /// Read-only parameters are skipped silently, with no event. The failure message is
        /// converted with FromHtml before publishing, and the last event argument is fixed to true.
        /// </summary>
        public void WriteParameter(IParameter parameter, string failureMessage)
        {
            if (parameter.ReadOnly)
            {
                return;
            }

            _eventAggregator.Publish(new JalmenexParameterIsReadyToWriteEvent(
                parameter.HashCode,
                parameter.Name,
                parameter.Value,
                parameter.Index,
                parameter.TypeParameter,
                parameter.HasIndex,
                failureMessage.FromHtml(),
                true)
            );
        }

        /// <summary>
        /// Builds a throwaway byte-typed parameter named LOAD with value "0" and publishes it like
        /// any write. isChecking fills the slot that WriteParameter sets to true, so the default
        /// call passes false.
        /// </summary>
        public void SendLoadCmd(bool isChecking = false)
        {
            const string name = "LOAD";
            const string value = "0";

            var loadParameter = new Parameter(name, typeof(byte))
            {
                Value = value
            };

            _eventAggregator.Publish(new JalmenexParameterIsReadyToWriteEvent(
                loadParameter.HashCode,
                loadParameter.Name,
                loadParameter.Value,
                loadParameter.Index,
                loadParameter.TypeParameter,
                loadParameter.HasIndex,
                Resources.String421,
                isChecking));
        }

        /// <summary>
        /// Publishes the allowed values for comparison. Unlike WriteParameter, read-only parameters
        /// are not skipped and the failure text is passed unconverted.
        /// </summary>
        public void CheckParameterValue(IParameter parameter, IEnumerable<string> values, string failureMessage)
        {
            _eventAggregator.Publish(new JalmenexParameterIsReadyToCheckValueEvent(parameter.HashCode,
                parameter.Name,
                values,
                parameter.Index,
                parameter.TypeParameter,
                parameter.HasIndex,
                failureMessage));
        }
        
        public void OpenPort()
        {
            throw new NotSupportedException();
        }

        public bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte)
        {
            throw new NotSupportedException();
        }

        public bool TryClosePort()
        {
            throw new NotSupportedException();
        }

        public void CheckLoaderDeviceVersions(ushort loaderDeviceVersion, ushort loaderVersion)
        {
            throw new NotSupportedException();
        }
    }
}
