/*
 * Holds the settings dialog's section list, the selected section and the page shown for it.
 * Selecting a section also sets CurrentPageViewModel to that section's PageViewModel, or to null
 * when the selection is cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.ViewModels;

public sealed class ApplicationSettingsViewModel : BaseViewModel
{
    private IApplicationSettingsSection _selectedSection;
    private object _currentPageViewModel;

    public ApplicationSettingsViewModel(
        string title,
        IEnumerable<IApplicationSettingsSection> sections)
    {
        Title = title ?? throw new ArgumentNullException(nameof(title));
        if (sections == null) throw new ArgumentNullException(nameof(sections));

        // Sections are copied into a new collection at construction; later changes to the source
        // sequence are not seen.
        Sections = new ObservableCollection<IApplicationSettingsSection>(sections);
    }

    public string Title { get; }

    public ObservableCollection<IApplicationSettingsSection> Sections { get; }

    public IApplicationSettingsSection SelectedSection
    {
        get => _selectedSection;
        set
        {
            // Reference comparison, so an equal but distinct section still counts as a new
            // selection.
            if (ReferenceEquals(_selectedSection, value))
                return;

            _selectedSection = value;
            CurrentPageViewModel = value?.PageViewModel;
            OnPropertyChanged(nameof(SelectedSection));
        }
    }

    public object CurrentPageViewModel
    {
        get => _currentPageViewModel;
        set
        {
            if (_currentPageViewModel == value)
                return;

            _currentPageViewModel = value;
            OnPropertyChanged(nameof(CurrentPageViewModel));
        }
    }
}
