/*
 * Displays a library macro's metadata through one BindingSource: a picture, seven labels and two
 * pin tables all bind to properties of the current MacroMetaDataViewModel. DisplayMetaData builds
 * that view model from MacroMetaData and hands it to ViewModel. The setter then swaps the data
 * source and refreshes every binding at once.
 */
namespace ProgramRelayFBD.PresentationLayer.Views;

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DomainLayer.Entities.Elements;
using DomainLayer.Macroes;
using InfrastructureLayer.Adapters.OnlineResources;

/// <summary>
/// Shows the metadata of a library macro: its title, picture, author, group, access and the
/// tables of its inputs and outputs. All fields are bound one way to the view model.
/// </summary>
public class MacroDetailsView : UserControl
{
    private readonly BindingSource _bindingSource;

    /// <summary>
    /// Marks the property as bindable in one direction only.
    /// </summary>
    [Bindable(true, BindingDirection.OneWay)]
    public MacroMetaDataViewModel ViewModel
    {
        get => _bindingSource.DataSource as MacroMetaDataViewModel;
        set
        {
            // A null value is ignored, so the last shown macro stays on screen.
            if (value == null)
            {
                return;
            }

            _bindingSource.DataSource = value;
            // The false argument refreshes values only and keeps the set of bound properties as it
            // is.
            _bindingSource.ResetBindings(false);
        }
    }

    public MacroDetailsView()
    {
        _bindingSource = new BindingSource();
        var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
        var picture = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, Width = 120, Height = 80 };
        // Formatting is enabled, so the bound value passes through the binding's type conversion
        // before reaching the picture.
        picture.DataBindings.Add("Image", _bindingSource, nameof(MacroMetaDataViewModel.Image), true);
        layout.Controls.Add(picture);
        foreach (var field in new[]
                 {
                     nameof(MacroMetaDataViewModel.HeaderText), nameof(MacroMetaDataViewModel.Author),
                     nameof(MacroMetaDataViewModel.Group), nameof(MacroMetaDataViewModel.CreationData),
                     nameof(MacroMetaDataViewModel.ModificationData), nameof(MacroMetaDataViewModel.Access),
                     nameof(MacroMetaDataViewModel.VersionInfo)
                 })
        {
            var label = new Label { AutoSize = true };
            label.DataBindings.Add("Text", _bindingSource, field, true);
            layout.Controls.Add(label);
        }

        // Each grid binds its DataSource to one pin list, so its columns come from the public
        // properties of the pin view model.
        foreach (var pins in new[] { nameof(MacroMetaDataViewModel.Inputs), nameof(MacroMetaDataViewModel.Outputs) })
        {
            var grid = new DataGridView
            {
                ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, Width = 400, Height = 120,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
            };
            grid.DataBindings.Add("DataSource", _bindingSource, pins, true);
            layout.Controls.Add(grid);
        }

        Controls.Add(layout);
        AutoSize = true;
    }

    /// <summary>
    /// Shows the metadata as it stands, with the pins of the macro.
    /// </summary>
    public void DisplayMetaData(MacroMetaData metaData)
    {
        // Only the fields set here are filled; the rest keep the view model's own initial values.
        // Description and name are joined by a space, with nulls as empty text: "Timer" and "T1"
        // give "Timer T1", and two nulls give a single space. Array pins show their element type
        // and ranges, and plain pins show their own type with no ranges. metaData and both of its
        // pin lists must not be null.
        ViewModel = new MacroMetaDataViewModel
        {
            HeaderText = (metaData.Description ?? string.Empty) + " " + (metaData.Name ?? string.Empty),
            Image = metaData.Image,
            Author = metaData.Author,
            Group = metaData.GroupName,
            Inputs = metaData.Inputs.Select(pin => new ComponentPinViewModel
            {
                Name = pin.InputName,
                Description = pin.Description?.ToString(),
                Type = (pin as MacroMetaDataArrayInput)?.ElementType ?? pin.InputType,
                ArrayRanges = (pin as MacroMetaDataArrayInput)?.Ranges ?? Array.Empty<Jalmenex.ProgrammableRelay.ArrayRange>()
            }).ToList(),
            Outputs = metaData.Outputs.Select(pin => new ComponentPinViewModel
            {
                Name = pin.OutputName,
                Description = pin.Description?.ToString(),
                Type = (pin as MacroMetaDataArrayOutput)?.ElementType ?? pin.OutputType,
                ArrayRanges = (pin as MacroMetaDataArrayOutput)?.Ranges ?? Array.Empty<Jalmenex.ProgrammableRelay.ArrayRange>()
            }).ToList(),
            IsComponentOfRequiredVersion = true
        };
    }
}
