/*
 * Exposes the plugin updater view model to bindings by resolving it from the global service
 * locator each time it is read.
 */
using CommonServiceLocator;

namespace PluginUpdaterUI
{
    public class ViewModelLocator
    {
        #region Constructors
        public ViewModelLocator()
        {
            
        }
        #endregion

        #region Main
        public ViewModels.PluginUpdaterViewModel Main
        {
            get
            {
                // ServiceLocator.Current must have a provider set before Main is first read.
                return ServiceLocator.Current.GetInstance<ViewModels.PluginUpdaterViewModel>();
            }
        }
        #endregion

        #region Cleanup
        public static void Cleanup()
        {
        }
        #endregion
    }
}
