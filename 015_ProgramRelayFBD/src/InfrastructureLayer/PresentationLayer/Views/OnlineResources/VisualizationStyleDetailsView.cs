/*
 * A WinForms user control that shows a visualization style's metadata. Its labels and picture box
 * are bound through one BindingSource to the VisualizationStyleMetaDataViewModel assigned via
 * ViewModel. The table's first column holds the picture and is resized to the image's DPI-scaled
 * width whenever bindings complete, the current item changes, or the picture box changes size or
 * visibility. The name label's wrapping width follows the control width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineResources;

using static System.Math;

#nullable enable
public partial class VisualizationStyleDetailsView : UserControl
{
    private readonly BindingSource _bindingSource;
    private int _imageColWidth;
    
    [Bindable(true, BindingDirection.OneWay)]
    public VisualizationStyleMetaDataViewModel? ViewModel
    {
        get => _bindingSource.DataSource as VisualizationStyleMetaDataViewModel;
        set
        {
            // Null is ignored, so the current view model stays bound. ResetBindings(false)
            // refreshes the values without rereading property metadata.
            if (value is null)
                return;
            _bindingSource.DataSource = value;
            _bindingSource.ResetBindings(false);
        }
    }

    public VisualizationStyleDetailsView()
    {
        components = new Jalmenex.General.ContainerThatFirstClearBindings(this);
        InitializeComponent();
        InitializeTablePanelLayout();

        // Passing components registers the binding source with the container that Dispose
        // releases.
        _bindingSource = new BindingSource(components);
        nameLabel.DataBindings.Add("Text", _bindingSource, "HeaderText", false, DataSourceUpdateMode.OnPropertyChanged);
        descriptionLabel.DataBindings.Add("Text", _bindingSource, "Description", false, DataSourceUpdateMode.OnPropertyChanged);
        groupLabel.DataBindings.Add("Text", _bindingSource, "Group", false, DataSourceUpdateMode.OnPropertyChanged);
        authorLabel.DataBindings.Add("Text", _bindingSource, "Author", false, DataSourceUpdateMode.OnPropertyChanged);
        styleImagePictureBox.DataBindings.Add("Image", _bindingSource, "Image", false, DataSourceUpdateMode.OnPropertyChanged);
        styleImagePictureBox.DataBindings.Add("Visible", _bindingSource, "IsComponentOfRequiredVersion", false, DataSourceUpdateMode.OnPropertyChanged);
        creationDateLabel.DataBindings.Add("Text", _bindingSource, "CreationData", false, DataSourceUpdateMode.OnPropertyChanged);
        modificationDateLabel.DataBindings.Add("Text", _bindingSource, "ModificationData", false, DataSourceUpdateMode.OnPropertyChanged);
        versionLabel.DataBindings.Add("Text", _bindingSource, "VersionInfo", false, DataSourceUpdateMode.OnPropertyChanged);
        _bindingSource.BindingComplete += (_, __) => UpdateImageColumnWidth();
        _bindingSource.CurrentChanged += (_, __) => UpdateImageColumnWidth();
        styleImagePictureBox.SizeChanged += (_, __) => UpdateImageColumnWidth();
        styleImagePictureBox.VisibleChanged += (_, __) => UpdateImageColumnWidth();
	    SizeChanged += OnSizeChanged;
    }

    private void InitializeTablePanelLayout()
    {
	    // This must run after InitializeComponent, which creates the three column styles. Column 0
	    // starts at the picture box minimum width (150 from the designer), column 1 sizes to its
	    // labels, and column 2 takes all remaining space.
	    _imageColWidth = Max(styleImagePictureBox.MinimumSize.Width, 1);
	    tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.Absolute;
	    tableLayoutPanel1.ColumnStyles[0].Width = _imageColWidth;
	    tableLayoutPanel1.ColumnStyles[1].SizeType = SizeType.AutoSize;
	    tableLayoutPanel1.ColumnStyles[2].SizeType = SizeType.Percent;
	    tableLayoutPanel1.ColumnStyles[2].Width = 100;
    }

    /// <summary>
    /// A maximum height of 0 means no height limit, so the auto-sized name label wraps within the
    /// control width less 10, for example 553 for a 563-wide control.
    /// </summary>
    private void OnSizeChanged(object? sender, EventArgs e) =>
	    nameLabel.MaximumSize = new Size(Width - 10, 0);
    
    /// <summary>
    /// Without an image, the column keeps its last width and the picture height becomes 0. With an
    /// image, both follow the scaled image size but never drop below the picture box minimum size.
    /// The tolerance test and the height check skip redundant relayouts, so the SizeChanged raised
    /// by setting Height stops on the next call.
    /// </summary>
    private void UpdateImageColumnWidth()
    {
        var img = styleImagePictureBox.Image;
        var targetWidth = img is null 
            ? _imageColWidth
            : Max(styleImagePictureBox.MinimumSize.Width, GetScaledImageWidth(img));
        _imageColWidth = Max(targetWidth, styleImagePictureBox.MinimumSize.Width);
        if (Abs(tableLayoutPanel1.ColumnStyles[0].Width - _imageColWidth) > 1e-8)
        {
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel1.ColumnStyles[0].Width = _imageColWidth;
            tableLayoutPanel1.ResumeLayout(true);
        }
		
        var targetHeight = img is null
            ? 0
            : Max(styleImagePictureBox.MinimumSize.Height, GetScaledImageHeight(img));
        if (styleImagePictureBox.Height != targetHeight)
        {
            styleImagePictureBox.Height = targetHeight;
        }
    }

    /// <summary>
    /// This scales the pixel width by the horizontal DPI relative to 96 and rounds up, so 100 px at
    /// 120 DPI gives 125. The height method does the same with the vertical DPI.
    /// </summary>
    private int GetScaledImageWidth(Image img)
    {
        using (var g = CreateGraphics())
        {
            float dpi = g.DpiX / 96;
            return (int)Ceiling(img.Width * dpi);
        }
    }

    private int GetScaledImageHeight(Image img)
    {
        using (var g = CreateGraphics())
        {
            float dpi = g.DpiY / 96;
            return (int)Ceiling(img.Height * dpi);
        }
    }
}
