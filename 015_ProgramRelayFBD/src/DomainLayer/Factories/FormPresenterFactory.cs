/*
 * Keeps the add-ons installer facade, device parameter factory and plugin manager dialog passed at
 * construction. It hands these same instances to every FormPresenter it creates, together with the
 * view, serialization presenter and main-frame facade supplied on each call.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Factories;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.Factories
{
   /// <summary>
   /// Фабрика для <see cref="FormPresenter"/>
   /// </summary>
   public sealed class FormPresenterFactory
   {
      private readonly AddOnsInstallerFacade _generalFactory;
      private readonly DeviceParameterFactory _deviceParameterFactory;
      private readonly IPluginManagerDialog _pluginManager;

      public FormPresenterFactory(AddOnsInstallerFacade generalFactory, DeviceParameterFactory deviceParameterFactory, IPluginManagerDialog pluginManager)
      {
         _generalFactory = generalFactory;
         _deviceParameterFactory = deviceParameterFactory;
         _pluginManager = pluginManager;
      }

      internal FormPresenter Create(IFormView view, SerializationPresenter serializationPresenter, IMainFrameFacade facade)
      {
         // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException on a
         // thread with no synchronization context, so Create must run on a thread that has one,
         // such as the UI thread.
         return new FormPresenter(view, serializationPresenter, _generalFactory, _deviceParameterFactory, facade, _pluginManager)
         {
            CurrentTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext()
         };
      }
   }
}
