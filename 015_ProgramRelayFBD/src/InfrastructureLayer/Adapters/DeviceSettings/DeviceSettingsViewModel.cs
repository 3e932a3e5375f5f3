/*
 * Holds the device-settings dialog state that DeviceSettingsPresenter writes: the Read button's
 * enabled and visible flags, and the controls shown in the top and main areas. Every setter stores
 * the value and calls OnPropertyChanged with the property's name. It does this even when the new
 * value equals the old one.
 */
using MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

public sealed class DeviceSettingsViewModel : BaseViewModel
{
    private bool _readButtonEnabled;
    private bool _readButtonVisible;
    private System.Windows.Forms.Control _currentTopContent;
    private System.Windows.Forms.Control _currentMainContent;

    public bool ReadButtonEnabled
    {
        get => _readButtonEnabled;
        set
        {
            _readButtonEnabled = value;
            OnPropertyChanged(nameof(ReadButtonEnabled));
        }
    }

    public bool ReadButtonVisible
    {
        get => _readButtonVisible;
        set
        {
            _readButtonVisible = value;
            OnPropertyChanged(nameof(ReadButtonVisible));
        }
    }

    public System.Windows.Forms.Control CurrentTopContent
    {
        get => _currentTopContent;
        set
        {
            _currentTopContent = value;
            OnPropertyChanged(nameof(CurrentTopContent));
        }
    }

    public System.Windows.Forms.Control CurrentMainContent
    {
        get => _currentMainContent;
        set
        {
            _currentMainContent = value;
            OnPropertyChanged(nameof(CurrentMainContent));
        }
    }
}
