/*
 * Adapts the PR200 ElementSelectionPresenter to this presenter's parameterless interface. The
 * device and description given to the constructor are held and passed to the PR200 presenter or to
 * the device on each call. Most members delegate directly; only the logic switches and the
 * calibration-type selection page use the description themselves.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.Calibrating.PR200.Views;
using ProgramRelayFBD.Properties;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    //Реализация способа выбора элемента калибровки
    internal class DatElementSelectionPresenter : IElementSelectionPresenter
    {
        public DatElementSelectionPresenter(DeviceDescription description, Device device, CalibratingDataModel model)
        {
            _description = description;
            _device = device;

            _model = model;
            // The PR200 presenter gets the same model and device instances that are held here.
            _pr200Presenter = new ProgramRelayFBD.Calibrating.PR200.Presenters.ElementSelectionPresenter(_model, _device);
        }

        public void DisableLogic()
        {
            _device.DisableLogic(_description); // Отключаем выходные элементы
        }

        public void EnableLogic()
        {
            _device.EnableLogic(_description); // Включаем выходные элементы
        }

        public void PrepareAnalogOutputsCalibrating()
        {
            _pr200Presenter.PrepareAnalogOutputsCalibrating(_device);
        }

        public Jalmenex.ExternalInterfaces.IWizardPage CreateInputCalibrationTypeSelection()
        {
            // A new selection page and presenter are created on each call.
            return new CalibrationTypeSelectionPage(new CalibrationTypeSelectionPresenter(_device, _description));
        }

        public void ReadPouParameters()
        {
            _pr200Presenter.ReadPouParameters(_device);
        }

        public IEnumerable<IWizardPage> GetOutputPages()
        {
            return _pr200Presenter.GetOutputPages();
        }

        public IEnumerable<IWizardPage> GetExtendedPages(Action stepForwardCallback)
        {
            return _pr200Presenter.GetExtendedPages(stepForwardCallback);
        }

        public IEnumerable<Parameter> GetPouParameters()
        {
            return _pr200Presenter.GetPouParameters();
        }

        public void WritePouParameters()
        {
            // Exceptions from the PR200 presenter are not caught here.
            _pr200Presenter.WritePouParameters(_device);
        }

        /// <summary>
        /// Assigned once in the constructor; the wrapped PR200 presenter is the only presenter this
        /// class uses.
        /// </summary>
        private readonly DeviceDescription _description;
        private readonly Device _device;
        private readonly CalibratingDataModel _model;
        private readonly ProgramRelayFBD.Calibrating.PR200.Presenters.ElementSelectionPresenter _pr200Presenter;
    }
}
