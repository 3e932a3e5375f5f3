/*
 * Column header that calls the base template setup only outside the Normal role, so normal headers
 * get no resize gripper wiring.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Styles
{
    using System.Windows.Controls;

    public class NonResizableGridViewColumnHeader : GridViewColumnHeader
    {
        public override void OnApplyTemplate()
        {
            if (Role != GridViewColumnHeaderRole.Normal)
            {
                base.OnApplyTemplate();
            }
        }
    }
}
