/*
 * A store that records target paths against dev values and looks them up by dev value.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface ITargetPathProvider
{
    void AddTargetPath(string targetPath, string devValue);
    string GetTargetPathByDevValue(string devValue);
}
