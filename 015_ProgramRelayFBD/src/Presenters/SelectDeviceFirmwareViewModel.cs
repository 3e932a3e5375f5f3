/*
 * Holds the presenter and a fixed list of device descriptions with firmware versions for the
 * firmware selection page. The constructor rejects nulls and copies the sequence once, so later
 * changes to the source do not reach DeviceDescriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Страница выбора прошивки прибора: приборы, для которых есть прошивка, с её версией.
    /// </summary>
    public sealed class SelectDeviceFirmwareViewModel
    {
        internal SelectDeviceFirmwareViewModel(SelectFirmwarePresenter presenter, IEnumerable<DeviceDescriptionFirmwareVersion> deviceDescriptions)
        {
            Presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            DeviceDescriptions = (deviceDescriptions ?? throw new ArgumentNullException(nameof(deviceDescriptions))).ToList();
        }

        public SelectFirmwarePresenter Presenter { get; }

        public IReadOnlyList<DeviceDescriptionFirmwareVersion> DeviceDescriptions { get; }
    }
}
