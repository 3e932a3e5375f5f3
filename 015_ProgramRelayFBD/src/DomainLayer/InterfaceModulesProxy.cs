/*
 * Creates the interface modules that a host's device description declares, and caches them. Only
 * DefaultSystem and Series200System families are supported; any other family throws
 * NotSupportedException. For each interface description, a factory is loaded from the named
 * library in the application's base directory, and that factory builds the module for the
 * description and the host. The list is built on the first call to GetModuleInterfaces and reused
 * after that.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer
{
	/// <summary>
	/// Определяет хост интерфейсных модулей. 
	/// Используется для взаимодействия с интерфейсными модулями со стороны ProgrammableRelayFamiliesService.
	/// </summary>
	public sealed class InterfaceModulesProxy
	{
		/// <summary>
		/// Stays null until the first successful load. If loading throws, nothing is stored, so the
		/// next call tries again.
		/// </summary>
		private List<IInterfaceModule> _interfaces;
		private readonly IModuleInterfaceHost _interfaceModuleHost;

		/// <summary>
		/// Создаёт новый экземпляр класса <see cref="InterfaceModulesProxy" />.
		/// </summary>
		/// <param name="interfaceModuleHost"> Хост, для которого создаётся прокси. </param>
		public InterfaceModulesProxy(IModuleInterfaceHost interfaceModuleHost)
		{
			_interfaceModuleHost = interfaceModuleHost ?? throw new ArgumentNullException(nameof(interfaceModuleHost));
		}

		internal IEnumerable<IInterfaceModule> GetModuleInterfaces()
		{
			// Wrapping the lazy sequence in a List forces every factory and module to be created
			// once, right here.
			return _interfaces ?? (_interfaces = new List<IInterfaceModule>(LoadInterfaceModules(_interfaceModuleHost)));
		}

		private static IEnumerable<IInterfaceModule> LoadInterfaceModules(IModuleInterfaceHost host)
		{
			return GetRs485InterfaceDescriptions(host)
				.Select(di => (factory: CreateInterfaceModuleFactory(di), deviceInterface: di)) 
				.Select(o =>
				{ // костыль, PRFD (семейство приборов) не должен знать о факторике модулей
					return o.factory.CreateInterfaceModule(o.deviceInterface, host);
				});
		}

		private static IEnumerable<BaseInterfaceDescription> GetRs485InterfaceDescriptions(IModuleInterfaceHost host)
		{
			// Both supported families expose DeviceInterfaces, and either list is returned as it
			// is, without filtering.
			switch (host.GetDeviceDescription().DeviceFamily)
			{
				case DefaultSystem ds:
					return ds.DeviceInterfaces;
				case Series200System s200:
					return s200.DeviceInterfaces;
				default:
					throw new NotSupportedException();
			}
		}

		internal static IInterfaceModuleFactory CreateInterfaceModuleFactory(BaseInterfaceDescription deviceInterface)
		{
			// Library is resolved relative to the application's base directory, and ClassName
			// selects the type to instantiate as IInterfaceModuleFactory.
			var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, deviceInterface.Library);
			return ModuleLoader.CreateInstanceFromModule<IInterfaceModuleFactory>(filePath, deviceInterface.ClassName);
		}
	}
}
