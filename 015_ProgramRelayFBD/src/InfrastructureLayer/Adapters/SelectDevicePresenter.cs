/*
 * Presents a two-level device picker: device lines (groups) come from an embedded XML resource,
 * and device descriptions are passed in. Changing the filter text filters the description source
 * and rebuilds the line list. Selecting a line rebuilds the target list and keeps the selected
 * description only if it is still listed. The constructor loads the lines before building the
 * source, because populating the lines needs both.
 */
using MVP;
using Jalmenex.ExternalInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Resources;
using static System.String;
using static System.Reflection.Assembly;
using static System.AppDomain;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class SelectDevicePresenter : BaseViewModel
    {
        private string _filterText;
        private readonly SourceList<DeviceDescriptionViewModel> _devicesSource;
        private DeviceDescriptionViewModel? _selectedDeviceDescription;
        private DeviceLineViewModel? _selectedDeviceLine;
        private readonly List<DeviceLineViewModel> _deviceLineData;

        public string FilterText
        {
            get => _filterText;
            set
            {
                // A culture-sensitive comparison, so repeated equal text neither refilters nor
                // raises change notifications.
                if (string.Equals(_filterText, value, StringComparison.CurrentCulture))
                    return;
                _filterText = value;
                // The source is filtered first, so the lines rebuilt next come from the filtered
                // devices.
                _devicesSource.Filter(d => d.Filter(value));
                PopulateDeviceLines();
                OnPropertyChanged(nameof(FilterText));
                OnPropertyChanged(nameof(CanClearFilter));
            }
        }
        public ObservableCollection<DeviceLineViewModel> DeviceLineItemsSource { get; } = new ObservableCollection<DeviceLineViewModel>();
        public ObservableCollection<DeviceDescriptionViewModel> DeviceTargetItemsSource { get; } = new ObservableCollection<DeviceDescriptionViewModel>();
        public DeviceDescriptionViewModel? SelectedDeviceDescription
        {
            get => _selectedDeviceDescription;
            set
            {
                _selectedDeviceDescription = value;
                OnPropertyChanged(nameof(SelectedDeviceDescription));
            }
        }
        public DeviceLineViewModel? SelectedDeviceLine
        {
            get => _selectedDeviceLine;
            set
            {
                _selectedDeviceLine = value;
                PopulateTargets();
                OnPropertyChanged(nameof(SelectedDeviceLine));
            }
        }
        /// <summary>
        /// A filter that is whitespace only counts as no filter, so it also skips the reselect
        /// branch in PopulateDeviceLines.
        /// </summary>
        public bool CanClearFilter => !IsNullOrWhiteSpace(_filterText);

        public SelectDevicePresenter(IEnumerable<DeviceDescriptionViewModel> deviceDescriptionViewModels, string? connectedDeviceDev)
        {
            _deviceLineData = LoadDeviceLineData();
            _devicesSource = new SourceList<DeviceDescriptionViewModel>(deviceDescriptionViewModels);
            PopulateDeviceLines();
            // Initially the filter is null, so the PopulateDeviceLines call above restores
            // nothing. Here the description matching the connected device's Dev is picked. Setting
            // the line next calls PopulateTargets, which keeps that description if its line
            // matches.
            SelectedDeviceDescription = _devicesSource.FirstOrDefault(d => string.Equals(d.Descriptor.Dev, connectedDeviceDev, StringComparison.InvariantCulture));
            SelectedDeviceLine = DeviceLineItemsSource.FirstOrDefault(l => l.Name == SelectedDeviceDescription?.Descriptor?.DeviceLine);
        }

        private void PopulateDeviceLines()
        {
            // The current line is captured before the collection is rebuilt, so it can be
            // reassigned afterwards.
            var selectedDeviceLine = _selectedDeviceLine;
            DeviceLineItemsSource.Clear();
            IEnumerable<string> filteredGroupNames = _devicesSource.Select(t => t.Descriptor.DeviceLine).Distinct();
            _deviceLineData.Where(deviceGroup => filteredGroupNames.Contains(deviceGroup.Name)).ToList()
                .ForEach(deviceGroup => DeviceLineItemsSource.Add(deviceGroup));
            // With a filter active, a line that was filtered out is replaced by the first
            // remaining one, or null if none is left. Without a filter, the saved line is set
            // again, which reruns PopulateTargets.
            if (CanClearFilter)
            {
                if (!DeviceLineItemsSource.Contains(SelectedDeviceLine))
                    SelectedDeviceLine = DeviceLineItemsSource.FirstOrDefault();
            }
            else
            {
                if (selectedDeviceLine != null)
                    SelectedDeviceLine = selectedDeviceLine;
            }
        }
        private void PopulateTargets()
        {
            var selectedDeviceDescription = _selectedDeviceDescription;
            DeviceTargetItemsSource.Clear();

            if (SelectedDeviceLine != null)
            {
                // The match is a substring test on the line name: a line named "AB" also takes
                // descriptions whose DeviceLine is "A". Empty DeviceLine values are excluded,
                // since every name contains the empty string.
                _devicesSource.Where(d => !IsNullOrEmpty(d.Descriptor.DeviceLine) && SelectedDeviceLine.Name.Contains(d.Descriptor.DeviceLine))
                    .ToList().ForEach(d => DeviceTargetItemsSource.Add(d));
            }
            SelectedDeviceDescription = DeviceTargetItemsSource.Contains(selectedDeviceDescription) ? selectedDeviceDescription : DeviceTargetItemsSource.FirstOrDefault();
        }
        private static List<DeviceLineViewModel> LoadDeviceLineData()
        {
            Assembly thisAssembly = GetExecutingAssembly();
            // The resource name is the assembly name plus the brand's device-groups name. A
            // missing resource throws FileNotFoundException carrying that name.
            var resourceName = $"{thisAssembly.GetName().Name}.{Brand.Current.GetDeviceGroups()}";
            using var stream = thisAssembly.GetManifestResourceStream(resourceName) ?? throw new FileNotFoundException(Brand.Current.GetDeviceGroups());
            string jsonText = new StreamReader(stream).ReadToEnd();

            // The text is parsed as XML, and each child element becomes one line. For example, an
            // element holding only Name "A" gives DisplayName "A", an empty Description and
            // ImagePath, and no DescriptionItems.
            return XElement.Parse(jsonText)
                .Elements().Select(xDeviceGroup => new DeviceLineViewModel
                {
                    Name = xDeviceGroup.Element(nameof(DeviceLineViewModel.Name))?.Value ?? string.Empty,
                    DisplayName = xDeviceGroup.Element(nameof(DeviceLineViewModel.DisplayName))?.Value ?? xDeviceGroup.Element(nameof(DeviceLineViewModel.Name))?.Value ?? string.Empty,
                    Description = xDeviceGroup.Element(nameof(DeviceLineViewModel.Description))?.Value ?? string.Empty,
                    ImagePath = xDeviceGroup.Element(nameof(DeviceLineViewModel.ImagePath))?.Value ?? string.Empty,
                    DescriptionItems = xDeviceGroup.Element(nameof(DeviceLineViewModel.DescriptionItems))?.Elements().Select(t => t.Value).ToArray() ?? Array.Empty<string>()
                }).ToList();
        }
    }
}
