/*
 * Maps a device family to the indicator behavior used to display it.
 */
namespace ProgramRelayFBD
{
    using Jalmenex.ProgrammableRelay;
    using Strategies;

    internal sealed class IndicatorBehaviorFactory
    {
        internal static BaseIndicatorBehavior Create(DeviceFamily behavior)
        {
            // This compares the exact type, so a null family or a subclass of Series200System gets
            // the default behavior.
            if (behavior != null && behavior.GetType() == typeof(Jalmenex.ProgrammableRelay.Series200.Series200System))
            {
                return new Series200IndicatorBehavior();
            }

            return new DefaultIndicatorBehavior();
        }
    }
}
