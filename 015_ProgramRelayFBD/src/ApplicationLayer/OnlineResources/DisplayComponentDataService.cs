/*
 * Collects what is needed to show an online component: its metadata and, when the entity names a
 * description file, the name of a temporary local copy of that file made by the proxy. Any
 * exception along the way is turned into an error message on the presenter and an empty result
 * instead of being thrown.
 */
using System;
using Jalmenex;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.Properties;
using Jalmenex.General.OnlineDescriptions;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public class DisplayComponentDataService
    {
        private readonly IComponentManagerOnlineProxy _proxy;
        private readonly ILoadComponentMetaDataService _loadComponentMetaDataService;

        public DisplayComponentDataService(IComponentManagerOnlineProxy proxy,
            ILoadComponentMetaDataService loadComponentMetaDataService)
        {
            _proxy = proxy;
            _loadComponentMetaDataService = loadComponentMetaDataService ?? throw new ArgumentNullException(nameof(loadComponentMetaDataService));
        }

        public async Task<OnlineComponentData> Display(ComponentManagerOnlineEntity onlineComponent, IOnlineComponentManagerPresenter presenter)
        {
            try
            {
                var metaDataSource = await this._loadComponentMetaDataService.LoadComponentMetaData(onlineComponent);
                // Stays null when no description is requested, and is passed as null into the
                // result.
                string descriptionFileName = null;
                //Если описание захотели получить
                if (!string.IsNullOrEmpty(onlineComponent.FileDescription))
                {
                    // The copy's name comes back only through the callback; if the callback never
                    // runs, the name stays null.
                    await _proxy.CreateTempLocalFileCopy(
                        metaDataSource.Location,
                        onlineComponent.FileDescription,
                        fileName => { descriptionFileName = fileName; }
                    );
                }

                return new OnlineComponentData(
                    metaDataSource.MetaData,
                    descriptionFileName
                );
            }
            catch
            {
                // Earlier presenter messages are cleared so only this error is shown. The result
                // carries null metadata, so callers must handle that rather than a thrown
                // exception.
                presenter.ClearMessages();
                presenter.AddErrorMessage(string.Format(Resources.ComponentMetaDataMissingFileError, onlineComponent.Name));
                return new OnlineComponentData(null, null);
            }
        }
    }
}
