/*
 * Supplies calibration wizard pages and device steps for the PRMx3 module. The constructor builds
 * the input pages once, all sharing one PrmAnalogInputsModel, and GetInputsPages returns that same
 * list on every call, while output pages are built fresh on each enumeration. WritePouParameters
 * writes the model's "pou" parameters, then sends a load command and waits for the device to
 * reboot, throwing on any failure.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.Calibrating.PR200.Views;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PRMx3
{
    public sealed class PrmElementSelectionPresenter : IElementSelectionPresenter
    {
        private readonly CalibratingDataModel _model;
        private readonly Device _device;
        private readonly List<IWizardPage> _pagesInputs;

	    public string AdditionalInfo { get; }
        public PrmElementSelectionPresenter(CalibratingDataModel model, Device device, string deviceName)
        {
            _model = model;
            _device = device;

            // Input settings are sized from the analog input count in the model's device
            // description.
            var prm3InputsSettings = new PRM3InputsSettings(_model.GetDeviceDescription().GetAnalogInputCount());
            var inputsModel = new PrmAnalogInputsModel (_model, prm3InputsSettings);

            var analogInputsPage = new AnalogInputsPage(new AnalogInputsPresenter(inputsModel, model, prm3InputsSettings), device);

            // The list holds, in order: input selection, calibration at the Maximum measurement
            // point, then an info page.
            _pagesInputs = new List<IWizardPage>
                               {
                                   analogInputsPage,
                                   new InputsCalibrationPage(
                                       CreateInputsPresenter(inputsModel, device, MeasurementPointType.Maximum, prm3InputsSettings),
                                       device),
                                   
                                   new InfoPage (new InfoPresenter(
                                       Resources.String381,
                                       "<b>" + Resources.String599 + "</b>",
                                       inputsModel,
                                       false))
                                   
                               };
			// deviceName is used only here, to fill the warning text.
			AdditionalInfo = string.Format(Resources.PrmCalibrationAddedToDeviceWarning, deviceName );
        }

        /// <summary>
        /// Wraps the settings in a PrmInputsAgentFactory, which is passed to the presenter along
        /// with the measurement point.
        /// </summary>
        private static InputsCalibrationPresenter CreateInputsPresenter(PrmAnalogInputsModel model, Device device, MeasurementPointType measurementPointType, IPrmInputsCalibrationSettings settings)
        {
            return new InputsCalibrationPresenter(model, device, measurementPointType, new PrmInputsAgentFactory(settings));
        }

        public void PrepareAnalogInputsCalibrating(Device device)
        {
            device.DisableLogic(_model.GetDeviceDescription()); // отключение выходов
        }

        public void PrepareAnalogOutputsCalibrating(Device device)
        {
        }

        public IList<IWizardPage> GetInputsPages()
        {
            return _pagesInputs;
        }

        public void ReadPouParameters(Device device)
        {
        }

        public IEnumerable<IWizardPage> GetExtendedPages(Action stepForwardCallback)
        {
            yield break;
        }

        public void WritePouParameters(Device device)
        {
            // Stops at the first parameter the device rejects. The message reports its Index plus
            // one, so index 0 shows as 1, together with the parameter's error.
            foreach (var parameter in _model.Parameters["pou"])
            {
                if (!device.WriteParameter(parameter))
                    throw new System.InvalidOperationException(string.Format(Resources.String367, parameter.Index + 1, parameter.Error));
            }
            // The reboot strategy is created before the load command is sent. A false result from
            // WaitingReboot is reported as an exception.
            var rebooter = device.RebootDeviceStrategyFactory.Create(_model.GetDeviceDescription());
            device.SendLoadCmd(true);
            if (!rebooter.WaitingReboot(device, 7, null))
                throw new System.InvalidOperationException(Resources.String334);
        }

        public IEnumerable<Parameter> GetPouParameters()
        {
            return _model.Parameters["pou"];
        }

        //Создать и вернуть страницы для калибровки аналоговых выходов
        public IEnumerable<IWizardPage> GetOutputPages()
        {
            // Uses the device given to the constructor rather than a method argument, and builds a
            // new page on each enumeration.
            var page = new Views.AnalogOutputsPage(new AnalogOutputsPresenter(new AnalogOutputsAgent(
                                                                     _model,
                                                                     _device,
                                                                     new PRM3OutputsSettings())));
            yield return page;
        }
    }
}
