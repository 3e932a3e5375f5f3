/*
 * A local library presenter that loads macro and device template component files asynchronously,
 * logs errors and successes, and shows or hides progress. It also registers, initializes and
 * removes components by their metadata, and resolves file names and existence from
 * LocalLibraryComponentData.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IComponentLocalLibraryPresenter
{
    Task LoadMacroComponent(string componentFile);
    Task LoadDeviceTemplateComponent(string componentFile);
    void AddErrorToLog(string message);
    void AddSuccess(string message);
    void SetProgressValue(int value, string text);
    void HideProgress();
    /// <summary>
    /// Registers metadata together with its minimum required version string and its component file.
    /// </summary>
    void AddComponentToDictionary(ComponentMetaDataBase metaData, string minRequiredVersion, string componentFile);
    void InitializeComponent(ComponentMetaDataBase componentMetaData);
    Task InitializeLocalLibrary();
    string GetComponentFileName(LocalLibraryComponentData componentData);
    bool IsLocalFileExist(LocalLibraryComponentData componentData);
    void RemoveComponent(ComponentMetaDataBase component);
}
