/*
 * Builds the Nevron command contexts for the start and stop debugging commands, each with its
 * image from project resources and automatic draw mode. Every call returns a new context.
 */
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public static class OnlineDebuggingCommandFactory
{
    public static NCommandContext CreateStartDebuggingContext()
    {
        return new NCommandContext()
        {
            Properties =
            {
                ImageInfo =
                {
                    Image = Properties.Resources.SimulatorPlay_24,
                    DrawMode = ImageDrawMode.Auto
                }
            }
        };
    }

    public static NCommandContext CreateStopDebuggingContext()
    {
        return new NCommandContext()
        {
            Properties =
            {
                ImageInfo =
                {
                    Image = Properties.Resources.Stop_24,
                    DrawMode = ImageDrawMode.Auto
                }
            }
        };
    }
}
