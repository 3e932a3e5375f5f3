using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
    /// <summary>
    /// 指定した<see cref="GetSlaveDeviceCommand.DeviceUniqueId"/>の端末を取得するコマンドクラス。
    /// </summary>
    public sealed class GetSlaveDeviceCommand : Command
    {
        /// <summary>
        /// 端末を一意に表すID値プロパティ。
        /// </summary>
        public Guid DeviceUniqueId { get; }

        /// <summary>
        /// 端末を一意に表すID値を指定して、<see cref="GetSlaveDeviceCommand"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="deviceUniqueId">端末を一意に表すID値。</param>
        public GetSlaveDeviceCommand(Guid deviceUniqueId)
        {
            // The get-only property can be set only here, so the identifier stays fixed after
            // construction. Guid is a value type and cannot be null; Guid.Empty is stored
            // unchanged.
            DeviceUniqueId = deviceUniqueId;
        }
    }

}
