/*
 * Presenter behind the calibration type selection page: it offers possible models and channels,
 * holds filter text, reports validation errors through IDataErrorInfo, and creates the
 * points-settings page.
 */
using System.ComponentModel;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;
public interface ICalibrationTypeSelectionPresenter : IDataErrorInfo
{
    ICalibrationModel SelectedModel { set; get; }
    int SelectedChannel { get; set; }
    IEnumerable<ICalibrationModel> PossbileModels { get; }
    int MaxChannels { get; }
    string FilterValue { get; set; }
    IEnumerable<ChannelPresenter> ChannelPresenters { get; }
    IWizardPage CreateCalibrationPointsSettings();
}
