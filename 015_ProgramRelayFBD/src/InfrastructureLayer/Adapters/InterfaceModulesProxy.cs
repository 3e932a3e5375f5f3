using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Прокси для загрузки интерфейсных модулей в среду редактора ФБД.
    /// </summary>
    public sealed class InterfaceModulesProxy
    {
        /// <summary>
        /// Список загруженных модулей.
        /// </summary>
        private List<IInterfaceModule> _interfaces;

        /// <summary>
        /// Хост интерфейсных модулей.
        /// </summary>
        private readonly IModuleInterfaceHost _interfaceModuleHost;

        /// <summary>
        /// Создает экземпляр класса InterfaceModulesProxy.
        /// </summary>
        /// <param name="interfaceModuleHost">
        /// Хост интерфейсных модулей.
        /// </param>
        public InterfaceModulesProxy(IModuleInterfaceHost interfaceModuleHost)
        {
            // A null host is rejected here, so the lazy loading in GetModuleInterfaces can use it
            // without checking.
            _interfaceModuleHost = interfaceModuleHost
                ?? throw new ArgumentNullException(nameof(interfaceModuleHost));
        }

        /// <summary>
        /// Получение модулей интерфейсов.
        /// </summary>
        /// <returns>Модули интерфейсов.</returns>
        internal IEnumerable<IInterfaceModule> GetModuleInterfaces()
        {
            // Modules are built once, on the first call, and cached. Copying into a List runs the
            // deferred query so that every factory is resolved at that point. Later calls return
            // the same module instances. If loading throws, the field stays null and the next call
            // tries again.
            return _interfaces ??= new List<IInterfaceModule>(LoadInterfaceModules(_interfaceModuleHost));
        }

        /// <summary>
        /// Загружает доступные для данной модели прибора ИМ.
        /// </summary>
        /// <returns>Массив доступных ИМ.</returns>
        private static IEnumerable<IInterfaceModule> LoadInterfaceModules(IModuleInterfaceHost host)
        {
            // One factory is resolved per interface description. Each module is created from its
            // own description and the shared host.
            return GetDeviceInterfaceDescriptions(host).Select(
                di => new
                {
                    di,
                    dji = GetInterfaceFactory(di)
                }).Select(
                o => o.dji.CreateInterfaceModule(o.di, host));
        }

        /// <summary>
        /// Список описаний интерфейсов данной модели устройства.
        /// </summary>
        /// <returns> Массив описаний интерфейсов.</returns>
        private static IEnumerable<BaseInterfaceDescription> GetDeviceInterfaceDescriptions(
            IModuleInterfaceHost host)
        {
            // The host must also implement IDeviceDescriptor, or this cast throws
            // InvalidCastException.
            switch (((IDeviceDescriptor)host).GetDeviceDescription().DeviceFamily)
            {
                case DefaultSystem ds:
                    {
                        return ds.DeviceInterfaces;
                    }
                case Series200System ss:
                    {
                        return ss.DeviceInterfaces;
                    }
                default:
                    {
                        // Only the DefaultSystem and Series200System device families have
                        // interface descriptions.
                        throw new NotSupportedException();
                    }
            }
        }

        /// <summary>
        /// Получает фабрику создания ИМ заданной модели.
        /// </summary>
        /// <param name="deviceInterface">Описание ИМ.</param>
        /// <returns>Новая фабрика.</returns>
        internal static IInterfaceModuleFactory GetInterfaceFactory(
            BaseInterfaceDescription deviceInterface)
        {
            // The library path in the description is relative to the application's base directory.
            return Jalmenex.General.ModuleLoader.Resolve<IInterfaceModuleFactory>(
                System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, deviceInterface.Library),
                deviceInterface.ClassName);
        }
    }
}
