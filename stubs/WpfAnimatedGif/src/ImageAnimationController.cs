// Stand-in for WpfAnimatedGif (not served by the registry): PluginUpdaterUI names only the
// controller type, to keep the library referenced by its view.
namespace WpfAnimatedGif
{
    public sealed class ImageAnimationController
    {
        internal ImageAnimationController()
        {
        }
    }
}
