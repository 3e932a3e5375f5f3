/*
 * Supplies the title, image, message and finish message for an info page.
 */
using System.Drawing;
namespace ProgramRelayFBD.Calibrating;

public interface IInfoPresenter
{
    public string GetTitle();

    public Image GetImage();

    public string GetFinishMessage();

    public string GetMessage();
}
