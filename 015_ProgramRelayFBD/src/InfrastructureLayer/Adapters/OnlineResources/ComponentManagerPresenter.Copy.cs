/*
 * Builds two component-browsing pages, one for online components and one for the local library,
 * and routes selections from both into one set of detail view models. Each page gets its own
 * ComponentDataGridBehaviour, and both presenters' MetaDataSelectedEvent go to one shared handler.
 * On a selection the handler stores the description file name and uses the component's Type to
 * rebuild the device, macro or ST (function and function block) view model. It then updates
 * SelectedComponentType, so a view switching on that property finds the matching model already
 * filled. GetLibraryTabs hands both pages to the hosting form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.InterfaceRs485.InfrastructureLayer.Adapters;
using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;
using ProgramRelayFBD.PresentationLayer.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public class ComponentManagerPresenter : MVP.BaseViewModel
{
    /// <summary>
    /// The two presenters are held only to keep the pages and event subscriptions made in the
    /// constructor; each page wraps its own presenter.
    /// </summary>
    private readonly OnlineComponentManagerPresenter _onlinePresenter;
    private readonly ComponentLibraryPresenter _libraryPresenter;
    private readonly OnlineComponentManagerPage _onlinePage;
    private readonly ComponentManagerLibraryPage _libraryPage;
    /// <summary>
    /// Holds the file name from the most recent selection event, including events whose component
    /// is null.
    /// </summary>
    private string _descriptionFileName;
    /// <summary>
    /// These three start as empty instances from the constructor and are replaced as whole objects
    /// on each selection rather than edited in place.
    /// </summary>
    private DeviceTemplateMetaDataViewModel _deviceMetaDataViewModel;
    private MacroMetaDataViewModel _macroMetaDataViewModel;
    private StComponentMetaDataViewModel _stComponentMetaDataViewModel;
    /// <summary>
    /// Only the handler sets this, and only after the matching view model has been replaced.
    /// </summary>
    private ComponentTypesEnum _selectedComponentType;
    public DeviceTemplateMetaDataViewModel DeviceMetaDataViewModel
    {
        get { return _deviceMetaDataViewModel; }
        set
        {
            _deviceMetaDataViewModel = value;
            OnPropertyChanged(nameof (DeviceMetaDataViewModel));
        }
    }
    public MacroMetaDataViewModel MacroMetaDataViewModel
    {
        get { return _macroMetaDataViewModel; }
        set
        {
            _macroMetaDataViewModel = value;
            OnPropertyChanged(nameof (MacroMetaDataViewModel));
        }
    }
    public StComponentMetaDataViewModel StComponentMetaDataViewModel
    {
        get { return _stComponentMetaDataViewModel; }
        set
        {
            _stComponentMetaDataViewModel = value;
            OnPropertyChanged(nameof (StComponentMetaDataViewModel));
        }
    }
    public ComponentTypesEnum SelectedComponentType
    {
        get => _selectedComponentType;
        set
        {
            _selectedComponentType = value;
            OnPropertyChanged(nameof (SelectedComponentType));
        }
    }
    public string DescriptionFileName
    {
        get => _descriptionFileName;
        private set
        {
            // Names that differ only by letter case under the current culture, such as "a.xml" and
            // "A.XML", count as equal and raise no notification; two nulls also compare equal.
            if (string.Equals(_descriptionFileName, value, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }
            _descriptionFileName = value;
            OnPropertyChanged(nameof (DescriptionFileName));
        }
    }

    /// <summary>
    /// The online and library grids get separate ComponentDataGridBehaviour instances, so no
    /// filtering state is shared between the two pages.
    /// </summary>
    public ComponentManagerPresenter(OnlineComponentManagerPresenter onlinePresenter,
        DataGridViewColumnHeaderCell onlinePresenterHeaderCell,
        ComponentLibraryPresenter libraryPresenter,
        DataGridViewColumnHeaderCell libraryPresenterHeaderCell)
    {
        var onlineFiltrationBehaviour = new ComponentDataGridBehaviour();
        _onlinePresenter = onlinePresenter;
        _onlinePage = new OnlineComponentManagerPage(_onlinePresenter, onlinePresenterHeaderCell,
            onlineFiltrationBehaviour);
        // Both presenters use the same handler, so a selection on either page overwrites the one
        // set of detail view models.
        _onlinePresenter.MetaDataSelectedEvent += OnMetaDataSelectedEvent;

        var libraryFiltrationBehaviour = new ComponentDataGridBehaviour();
        _libraryPresenter = libraryPresenter;
        _libraryPage =
            new ComponentManagerLibraryPage(_libraryPresenter, libraryPresenterHeaderCell, libraryFiltrationBehaviour);
        _libraryPresenter.MetaDataSelectedEvent += OnMetaDataSelectedEvent;

        // Creating the view models here means the bound properties are never null before the first
        // selection arrives.
        _deviceMetaDataViewModel = new DeviceTemplateMetaDataViewModel();
        _macroMetaDataViewModel = new MacroMetaDataViewModel();
        _stComponentMetaDataViewModel = new StComponentMetaDataViewModel();
    }

    /// <summary>
    /// Runs on selections from either page; version is the component's version string and may be
    /// null or empty.
    /// </summary>
    private void OnMetaDataSelectedEvent(object sender, Jalmenex.General.Interfaces.IComponentDescription selectedComponentMetaData, string descriptionFileName, string version)
    {
        // The file name is taken before the null check, so a null selection still updates
        // DescriptionFileName but leaves the view models and type untouched.
        DescriptionFileName = descriptionFileName;
        if (selectedComponentMetaData == null)
        {
            return;
        }
        // A Type not listed here builds no view model, but SelectedComponentType is still updated
        // below.
        switch (selectedComponentMetaData.Type)
        {
            case ComponentTypesEnum.DeviceTemplate:
                CreateDeviceTemplateViewModel(selectedComponentMetaData as DeviceMetaData);
                break;
            case ComponentTypesEnum.Macro:
                CreateMacroMetaDataViewModel(selectedComponentMetaData as DomainLayer.Macroes.MacroMetaData, version);
                break;
            case ComponentTypesEnum.Function:
                // The cast's static type picks the overload: FunctionMetaData goes to the
                // single-output version, FunctionBlockMetaData to the multi-output one.
                CreateStComponentViewModel(selectedComponentMetaData as DomainLayer.OnlineResources.ST.FunctionMetaData,
                    version);
                break;
            case ComponentTypesEnum.FunctionBlock:
                CreateStComponentViewModel(
                    selectedComponentMetaData as DomainLayer.OnlineResources.ST.FunctionBlockMetaData, version);
                break;
        }
        // The setter itself has no equality check, so this guard keeps repeated selections of the
        // same kind from raising a notification.
        if (SelectedComponentType != selectedComponentMetaData.Type)
        {
            SelectedComponentType = selectedComponentMetaData.Type;
        }
    }

    /// <summary>
    /// Device templates carry no version string, so this model gets no version text or
    /// compatibility flag.
    /// </summary>
    private void CreateDeviceTemplateViewModel(DeviceMetaData component)
    {
        var pins = component.Variables
            .Select(c => new DevicePinViewModel
            {
                Name = c.VariableName,
                Description = c.Comment,
                Type = c.VariableDataType,
                RegisterAdress = c.VariableRegister
            }).ToList();
        // HeaderText joins description and name with a space, so when both are null the header is
        // a single space.
        var result = new DeviceTemplateMetaDataViewModel
        {
            HeaderText = $"{component.Description ?? string.Empty} {component.Name ?? string.Empty}",
            CreationData =
                $"{Properties.Resources.CreationDate}: {(component.CreationDateTime == default ? Properties.Resources.CreationDateIsUnknown : component.CreationDateTime.ToLongDateString())}",
            ModificationData = $"{Properties.Resources.ModificationDate}: " +
                               component.ModificationDateTime.ToLongDateString(),
            Image = component.Image,
            Pins = pins,
        };
        DeviceMetaDataViewModel = result;
    }

    private void CreateMacroMetaDataViewModel(DomainLayer.Macroes.MacroMetaData component, string version)
    {
        // Array inputs report their element type and ranges. Scalar inputs fall back to InputType
        // and an empty range array, so ArrayRanges is never null.
        var inputs = component.Inputs
            .Select(c =>
            {
                var arrayInput = c as DomainLayer.Entities.Elements.MacroMetaDataArrayInput;
                return new ComponentPinViewModel
                {
                    Name = c.InputName,
                    Description = c.Description.ToString(),
                    Type = arrayInput?.ElementType ?? c.InputType,
                    ArrayRanges = arrayInput?.Ranges ?? Array.Empty<ArrayRange>()
                };
            }).ToList();
        // Outputs follow the same rule as inputs, using MacroMetaDataArrayOutput to tell array
        // pins from scalar ones.
        var outputs = component.Outputs
            .Select(c =>
            {
                var arrayOutput = c as DomainLayer.Entities.Elements.MacroMetaDataArrayOutput;
                return new ComponentPinViewModel
                {
                    Name = c.OutputName,
                    Description = c.Description.ToString(),
                    Type = arrayOutput?.ElementType ?? c.OutputType,
                    ArrayRanges = arrayOutput?.Ranges ?? Array.Empty<ArrayRange>()
                };
            }).ToList();
        MacroMetaDataViewModel = new MacroMetaDataViewModel
        {
            HeaderText = $"{component.Description ?? string.Empty} {component.Name ?? string.Empty}",
            CreationData =
                $"{Properties.Resources.CreationDate}: {(component.CreationDateTime == default ? Properties.Resources.CreationDateIsUnknown : component.CreationDateTime.ToLongDateString())}",
            ModificationData = $"{Properties.Resources.ModificationDate}: " +
                               $"{component.ModificationDateTime.ToLongDateString()}",
            Author = $"{Properties.Resources.String354}: {component.Author ?? string.Empty}",
            Group = $"{Properties.Resources.Group}: {component.GroupName ?? string.Empty}",
            Access = $"{Properties.Resources.Access}: " +
                     $"{(component.Password ? Properties.Resources.HasPassword : Properties.Resources.PasswordFree)}",
            Image = component.Image,
            VersionInfo = CreateVersionInfo(version),
            Inputs = inputs,
            Outputs = outputs,
            IsComponentOfRequiredVersion = string.IsNullOrEmpty(version) || NativeMethods.ApplicationVersion >=
                Version.Parse(version)
        };
    }

    private void CreateStComponentViewModel(DomainLayer.OnlineResources.ST.FunctionMetaData component, string version)
    {
        // Array ranges are copied into new ArrayRange objects rather than shared with the source
        // metadata.
        var inputs = component.Inputs
            .Select(c => new ComponentPinViewModel
            {
                Name = c.Name,
                Description = c.Description,
                Type = c.Type,
                ArrayRanges = c.ArrayRanges.Select(arrayRange =>
                    new ArrayRange(arrayRange.StartIndex, arrayRange.EndIndex)).ToList()
            }).ToList();
        // A function has at most one output; when Output is null the outputs list stays empty
        // rather than null.
        var outputs = new List<ComponentPinViewModel>();
        if (component.Output != null)
            outputs.Add(new ComponentPinViewModel
            {
                Name = component.Output.Name,
                Description = component.Output.Description,
                Type = component.Output.Type,
                ArrayRanges = component.Output.ArrayRanges.Select(arrayRange =>
                    new ArrayRange(arrayRange.StartIndex, arrayRange.EndIndex)).ToList()
            });
        var result = new StComponentMetaDataViewModel
        {
            HeaderText = $"{component.Description ?? string.Empty} {component.Name ?? string.Empty}",
            CreationData =
                $"{Properties.Resources.CreationDate}: {(component.CreationDateTime == default ? Properties.Resources.CreationDateIsUnknown : component.CreationDateTime.ToLongDateString())}",
            ModificationData = $"{Properties.Resources.ModificationDate}: " +
                               component.ModificationDateTime.ToLongDateString(),
            Author = $"{Properties.Resources.String354}: {component.Author ?? string.Empty}",
            Group = $"{Properties.Resources.Group}: {component.GroupName ?? string.Empty}",
            HasPassword =
                $"{Properties.Resources.Access}: {(component.HasPassword ? Properties.Resources.HasPassword : Properties.Resources.PasswordFree)}",
            Image = component.Image,
            VersionInfo = CreateVersionInfo(version),
            Inputs = inputs,
            Outputs = outputs,
            IsComponentOfRequiredVersion = string.IsNullOrEmpty(version) || NativeMethods.ApplicationVersion >=
                Version.Parse(version)
        };
        StComponentMetaDataViewModel = result;
    }

    /// <summary>
    /// Same as the function overload, except that a function block can have several outputs, each
    /// mapped like an input.
    /// </summary>
    private void CreateStComponentViewModel(DomainLayer.OnlineResources.ST.FunctionBlockMetaData component,
        string version)
    {
        var inputs = component.Inputs
            .Select(c => new ComponentPinViewModel
            {
                Name = c.Name,
                Description = c.Description,
                Type = c.Type,
                ArrayRanges = c.ArrayRanges.Select(arrayRange =>
                    new ArrayRange(arrayRange.StartIndex, arrayRange.EndIndex)).ToList()
            }).ToList();
        var outputs = component.Outputs
            .Select(c => new ComponentPinViewModel
            {
                Name = c.Name,
                Description = c.Description,
                Type = c.Type,
                ArrayRanges = c.ArrayRanges.Select(arrayRange =>
                    new ArrayRange(arrayRange.StartIndex, arrayRange.EndIndex)).ToList()
            }).ToList();
        var result = new StComponentMetaDataViewModel
        {
            HeaderText = $"{component.Description ?? string.Empty} {component.Name ?? string.Empty}",
            CreationData =
                $"{Properties.Resources.CreationDate}: {(component.CreationDateTime == default ? Properties.Resources.CreationDateIsUnknown : component.CreationDateTime.ToLongDateString())}",
            ModificationData = $"{Properties.Resources.ModificationDate}: " +
                               component.ModificationDateTime.ToLongDateString(),
            Author = $"{Properties.Resources.String354}: {component.Author ?? string.Empty}",
            Group = $"{Properties.Resources.Group}: {component.GroupName ?? string.Empty}",
            HasPassword =
                $"{Properties.Resources.Access}: {(component.HasPassword ? Properties.Resources.HasPassword : Properties.Resources.PasswordFree)}",
            Image = component.Image,
            VersionInfo = CreateVersionInfo(version),
            Inputs = inputs,
            Outputs = outputs,
            IsComponentOfRequiredVersion = string.IsNullOrEmpty(version) || NativeMethods.ApplicationVersion >=
                Version.Parse(version)
        };
        StComponentMetaDataViewModel = result;
    }

    /// <summary>
    /// Returns empty when there is no version or when it is 2.0 or lower, otherwise the formatted
    /// supported-version text. System.Version treats missing parts as lower than zero, so "2.0"
    /// gives empty but "2.0.0" and "2.1" produce the message.
    /// </summary>
    private static string CreateVersionInfo(string version)
    {
        if (string.IsNullOrEmpty(version)
            || Version.Parse(version) <= Version.Parse("2.0"))
        {
            return string.Empty;
        }
        return string.Format(Properties.Resources.ComponentSupportedVersion, version);
    }

    /// <summary>
    /// Builds a new array on each call, with the online page first and the library page second. The
    /// page instances are the same ones created in the constructor.
    /// </summary>
    public Control[] GetLibraryTabs()
    {
        var pages = new Control[]
        {
            _onlinePage,
            _libraryPage
        };
        return pages;
    }
}
