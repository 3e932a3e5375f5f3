/*
 * Holds the choices made in a firmware selection dialog: the device, its description and the
 * firmware version. InitializeListView fills a list for the user to pick from, and OnOk copies the
 * final selection out of the current page control, which must implement ISelectFirmwarePage. Only
 * CurrentPage raises a property-change notification, so a bound view follows page switches but not
 * the other three values.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.Contracts;
using System;
using Simulator;
namespace ProgramRelayFBD
{
	public sealed class SelectFirmwarePresenter : MVP.BaseViewModel
    {
		private string _version;
		private DeviceDescription _selectedDeviceDescription;
        private Control _currentPage;
        private IDevice _selectedDevice;

        /// <summary>
        /// Выбранный контроллер.
        /// </summary>
        public IDevice SelectedDevice
        {
            set
            {
                _selectedDevice = value;
            }
            get
            {
                return _selectedDevice;
            }
        }


        /// <summary>
        /// Страница выбора файла с прошивкой.
        /// </summary>
        public Control CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                _currentPage = value;
                OnPropertyChanged(() => CurrentPage);
            }
        }


        /// <summary>
        /// Описание устройства.
        /// </summary>
		public DeviceDescription SelectedDeviceDescription
		{
			get
			{
				return _selectedDeviceDescription;
			}

			set
			{
				_selectedDeviceDescription = value;
			}
		}

        /// <summary>
        /// Версия прошивки.
        /// </summary>
        public string Version
        {
            get
            {
                return _version;
            }

            set
            {
                _version = value; 
            }
        }


        /// <summary>
        /// Заполняет ListView данными.
        /// </summary>
        internal void InitializeListView(NListView listView, IEnumerable<DeviceDescriptionFirmwareVersion> descriptions)
        {
            // Each item shows the device name and firmware version in two columns and keeps its
            // DeviceDescription in Tag; the first row is preselected when the list is not empty.
            listView.Items.Clear();
            listView.Items.AddRange(
                descriptions.Select(item => new ListViewItem(new string[2] { item.DeviceDescription.Name, item.FirmwareVersion })
                {
                    Tag = item.DeviceDescription
                }).ToArray());

            if (listView.Items.Count > 0)
                listView.SelectedIndices.Add(0);
        }



        /// <summary>
        /// Обрабатывает нажатие на кнопку ОК.
        /// </summary>
        internal void OnOk()
        {
            // A null page or one without the interface throws InvalidOperationException; otherwise
            // the three values are overwritten with what the page returns.
            var page = _currentPage as ISelectFirmwarePage;
            if (page == null)
                throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.InterfaceNotImplement, nameof(_currentPage), nameof(ISelectFirmwarePage)));

            _selectedDeviceDescription = page.GetSelectedDeviceDescription();
            _selectedDevice = page.GetSelectedDevice();
            _version = page.GetVersion();
        }
    }
}
