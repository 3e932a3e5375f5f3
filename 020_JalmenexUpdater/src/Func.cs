/*
 * Declares a parameterless delegate that returns a covariant T value.
 */
namespace Jalmenex.Updater {
    internal delegate T Func<out T>();
}
