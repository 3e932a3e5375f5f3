using System;
using System.Collections.Generic;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

/// <summary>
/// Подчиненный прибор мастера как цель ссылки на переменную: переменные состояния и опроса
/// прибора ссылаются на него.
/// </summary>
public sealed class SlaveDeviceTarget : ValueObject<SlaveDeviceTarget>
{
	private readonly RemoteSlaveDeviceModel _deviceModel;

	public SlaveDeviceTarget(RemoteSlaveDeviceModel deviceModel)
	{
		_deviceModel = deviceModel ?? throw new ArgumentNullException(nameof(deviceModel));
	}

	public Guid DeviceUId => _deviceModel.UniqueId;

	protected override IEnumerable<object> GetEqualityAttributes()
	{
		yield return _deviceModel;
	}
}
