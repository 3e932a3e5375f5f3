/*
 * Header that skips base template setup in the Normal role, leaving parts such as the resize
 * gripper unwired.
 */
using System.Windows.Controls;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Controls;

public class NonResizableGridViewColumnHeader : GridViewColumnHeader
{
   public override void OnApplyTemplate()
   {
      if ( this.Role != GridViewColumnHeaderRole.Normal )
      {
         base.OnApplyTemplate();
      }
   }
}
