#nullable disable
namespace ProgramRelayFBD.PresentationLayer.Views;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using InfrastructureLayer.Adapters.OnlineResources;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using InfrastructureLayer.PresentationLayer.Views;
using InfrastructureLayer.PresentationLayer.Views.OnlineResources;
using System.ComponentModel;
using Jalmenex.InterfaceRs485.Views;
using Properties;

public sealed class ComponentManagerForm : NForm
{
    /// <summary>
    ///  Специализация менеджера компонентов программируемого реле
    /// </summary>
    public ComponentManagerForm()
    {
        InitializeComponent();
        closeNButton.Text = Resources.String224;
    }

    private readonly ComponentManagerPresenter _presenter;
    private readonly MacroDetailsView _macroDetailsView;
    private readonly StComponentDetailsView _stComponentDetailsView;
    private readonly Rs485SlaveDeviceMetaDataView _deviceDetailsView;

    public ComponentManagerForm(ComponentManagerPresenter presenter, Control logControl) : this()
    {
        _presenter = presenter;
        _macroDetailsView = new MacroDetailsView
            {Dock = DockStyle.Top, Visible = false};
        _stComponentDetailsView = new StComponentDetailsView
            {Dock = DockStyle.Top, Visible = false};
        _deviceDetailsView = new Rs485SlaveDeviceMetaDataView
            {Dock = DockStyle.Top, Visible = false};
        metaDataPanel.Controls.Add(_macroDetailsView);
        metaDataPanel.Controls.Add(_deviceDetailsView);
        metaDataPanel.Controls.Add(_stComponentDetailsView);
        pdfControlsPanel.Visible = true;
        BindControlsDataProperties();
        Binding selectedComponentTypeBinding =
            new Binding(nameof(SelectedComponentType), _presenter, nameof(ComponentManagerPresenter.SelectedComponentType), false,
                DataSourceUpdateMode.OnPropertyChanged);
        DataBindings.Add(selectedComponentTypeBinding);
        Binding descriptionFileNameBinding =
            new Binding(nameof(DescriptionFileName), _presenter, nameof(ComponentManagerPresenter.DescriptionFileName), false,
                DataSourceUpdateMode.OnPropertyChanged);
        DataBindings.Add(descriptionFileNameBinding);
        this.ReadBindingsOnPropertyChanged(_presenter);
        managerNTabControl.SelectedTabChanged += (sender, args) =>
        {
            SelectedPage = managerNTabControl.SelectedTab;
        };
        GeneratePages(_presenter.GetLibraryTabs());
        logControl.Dock = DockStyle.Fill;
        logPanel.Controls.Add(logControl);
        using var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ProgramRelayFBD.logic.ico");
        Icon = new System.Drawing.Icon(stream);
    }

    private void BindControlsDataProperties()
    {
        Binding viewModelBinding =
            new Binding(nameof(StComponentDetailsView.ViewModel), _presenter, nameof(ComponentManagerPresenter.MacroMetaDataViewModel));
        _macroDetailsView.DataBindings.Add(viewModelBinding);
        Binding stComponentViewModelBinding =
            new Binding(nameof(StComponentDetailsView.ViewModel), _presenter, nameof(ComponentManagerPresenter.StComponentMetaDataViewModel));
        _stComponentDetailsView.DataBindings.Add(stComponentViewModelBinding);
        Binding deviceViewModelBinding =
            new Binding(nameof(Rs485SlaveDeviceMetaDataView.ViewModel), _presenter, nameof(ComponentManagerPresenter.DeviceMetaDataViewModel));
        _deviceDetailsView.DataBindings.Add(deviceViewModelBinding);
    }

    /// <summary>
    /// Вывод страниц и вкладок на gui
    /// </summary>
    private void GeneratePages(IEnumerable<Control> pages)
    {
        foreach (var page in pages)
        {
            page.Dock = DockStyle.Fill;
            var newTabPage = new NTabPage {Text = page.Name};
            newTabPage.Controls.Add(page);
            managerNTabControl.TabPages.Add(newTabPage);
        }
    }

    /// <summary>
    /// Печать документа
    /// </summary>
    private void OnPrintButtonClick(object sender, EventArgs e)
    {
        _docViewer.PrintDoc();
    }

    /// <summary>
    /// Сохранение документа
    /// </summary>
    private void OnSaveButtonClick(object sender, EventArgs e)
    {
        var tempFileName = _docViewer.FileName;
        var saveFileDialog = new SaveFileDialog
        {
            DefaultExt = ".pdf",
            AddExtension = true,
            Filter = "PDF|*.pdf"
        };
        if (saveFileDialog.ShowDialog() == DialogResult.OK)
        {
            File.Copy(tempFileName,saveFileDialog.FileName,true);
        }
    }
    // Событие закрытия формы
    private void OnFormClosed(object sender, FormClosedEventArgs e)
    {
        _docViewer.Unload();
    }

    /// <summary>
    /// Выбранный элемент
    /// </summary>
    private ComponentTypesEnum _selectedComponentType;
    private NTabPage _selectedPage;
    
    [Bindable(true, BindingDirection.OneWay)]
    public ComponentTypesEnum SelectedComponentType
    {
        get => _selectedComponentType;
        set
        {
            if (_selectedComponentType == value) return;
            _selectedComponentType = value;
            ShowMetaDataDetails(_selectedComponentType);
        }
    }

    private void ShowMetaDataDetails(ComponentTypesEnum componentType)
    {
        _macroDetailsView.Hide();
        _stComponentDetailsView.Hide();
        _deviceDetailsView.Hide();
        switch (componentType)
        {
            case ComponentTypesEnum.Macro:
            {
                _macroDetailsView.Show();
            }
                break;
            case ComponentTypesEnum.LogicUnit:
            {
                _deviceDetailsView.Show();
            }
                break;
            case ComponentTypesEnum.StandardComponent:
            case ComponentTypesEnum.ComplexStandartComponent:
            {
                _stComponentDetailsView.Show();
            }
                break;
        }
    }

    /// <summary>
    /// Выбранная страница
    /// </summary>
    public NTabPage SelectedPage
    {
        get => _selectedPage;
        set
        {
            if (value is null || _selectedPage == value)
            {
                return;
            }
            // вызов метода про отключения активности
            (_selectedPage?.Controls[0] as IActivatedView)?.OnDeactivatedView();
            _selectedPage = value;
            // вызов метода про активацию
            (value.Controls[0] as IActivatedView)?.OnActivatedView();
        }
    }
    
    [Bindable(true, BindingDirection.OneWay)]
    public string DescriptionFileName
    {
        get => _docViewer.FileName;
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                saveButton.Visible = true;
                printButton.Visible = true;
                _docViewer.Visible = true;
                _docViewer.LoadFromFile(value);
            }
            else
            {
                saveButton.Visible = false;
                printButton.Visible = false;
                _docViewer.Visible = false;
            }
        }
    }
    
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ComponentManagerForm));
        tableLayoutPanel1 = new TableLayoutPanel();
        closeNButton = new NButton();
        metaDataPanel = new Panel();
        pdfControlsPanel = new FlowLayoutPanel();
        pdfViewPanel = new FlowLayoutPanel();
        _docViewer = new PdfViewerWrapper();
        pdfButtonsPanel = new FlowLayoutPanel();
        printButton = new Button();
        saveButton = new Button();
        nSplitter1 = new NSplitter();
        logPanel = new TableLayoutPanel();
        managerNTabControl = new NTabControl();
        tableLayoutPanel1.SuspendLayout();
        metaDataPanel.SuspendLayout();
        pdfControlsPanel.SuspendLayout();
        pdfViewPanel.SuspendLayout();
        pdfButtonsPanel.SuspendLayout();
        SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        tableLayoutPanel1.ColumnCount = 1;
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.Controls.Add(closeNButton, 0, 2);
        tableLayoutPanel1.Controls.Add(metaDataPanel, 0, 1);
        tableLayoutPanel1.Dock = DockStyle.Right;
        tableLayoutPanel1.Location = new Point(502, 3);
        tableLayoutPanel1.Margin = new Padding(4, 3, 4, 3);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        tableLayoutPanel1.RowCount = 3;
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.Size = new Size(747, 835);
        tableLayoutPanel1.TabIndex = 26;
        // 
        // closeNButton
        // 
        closeNButton.DialogResult = DialogResult.Cancel;
        closeNButton.Dock = DockStyle.Right;
        closeNButton.Location = new Point(632, 800);
        closeNButton.Margin = new Padding (8);
        closeNButton.Name = "closeNButton";
        closeNButton.Size = new Size(107, 27);
        closeNButton.TabIndex = 0;
        closeNButton.Text = "Закрыть";
        closeNButton.UseVisualStyleBackColor = false;
        // 
        // metaDataPanel
        // 
        metaDataPanel.AutoScroll = true;
        metaDataPanel.AutoSize = true;
        metaDataPanel.BorderStyle = BorderStyle.FixedSingle;
        metaDataPanel.Controls.Add(pdfControlsPanel);
        metaDataPanel.Dock = DockStyle.Fill;
        metaDataPanel.Location = new Point(0, 24);
        metaDataPanel.Margin = new Padding(0);
        metaDataPanel.Name = "metaDataPanel";
        metaDataPanel.Size = new Size(747, 768);
        metaDataPanel.TabIndex = 1;
        // 
        // pdfControlsPanel
        // 
        pdfControlsPanel.AutoSize = true;
        pdfControlsPanel.Controls.Add(pdfViewPanel);
        pdfControlsPanel.Controls.Add(pdfButtonsPanel);
        pdfControlsPanel.Dock = DockStyle.Top;
        pdfControlsPanel.Location = new Point(0, 0);
        pdfControlsPanel.Margin = new Padding(4, 3, 4, 3);
        pdfControlsPanel.Name = "pdfControlsPanel";
        pdfControlsPanel.Size = new Size(728, 974);
        pdfControlsPanel.TabIndex = 1;
        pdfControlsPanel.Visible = false;
        // 
        // pdfViewPanel
        // 
        pdfViewPanel.AutoSize = true;
        pdfViewPanel.Controls.Add(_docViewer);
        pdfViewPanel.Dock = DockStyle.Top;
        pdfViewPanel.Location = new Point(4, 3);
        pdfViewPanel.Margin = new Padding(4, 3, 4, 3);
        pdfViewPanel.Name = "pdfViewPanel";
        pdfViewPanel.Size = new Size(756, 929);
        pdfViewPanel.TabIndex = 3;
        // 
        // _docViewer
        // 
        _docViewer.BackColor = Color.FromArgb(229, 229, 229);
        _docViewer.Dock = DockStyle.Top;
        _docViewer.Location = new Point(3, 3);
        _docViewer.MinimumSize = new Size(0, 923);
        _docViewer.Name = "_docViewer";
        _docViewer.Size = new Size(750, 923);
        _docViewer.TabIndex = 0;
        _docViewer.Visible = false;
        // 
        // pdfButtonsPanel
        // 
        pdfButtonsPanel.AutoSize = true;
        pdfButtonsPanel.Controls.Add(printButton);
        pdfButtonsPanel.Controls.Add(saveButton);
        pdfButtonsPanel.Dock = DockStyle.Top;
        pdfButtonsPanel.Location = new Point(4, 938);
        pdfButtonsPanel.Margin = new Padding(4, 3, 4, 3);
        pdfButtonsPanel.Name = "pdfButtonsPanel";
        pdfButtonsPanel.Size = new Size(192, 33);
        pdfButtonsPanel.TabIndex = 2;
        // 
        // printButton
        // 
        resources.ApplyResources(printButton, "printButton");
        printButton.Location = new Point(4, 3);
        printButton.Margin = new Padding(4, 3, 4, 3);
        printButton.Name = "printButton";
        printButton.Size = new Size(88, 27);
        printButton.TabIndex = 3;
        printButton.UseVisualStyleBackColor = true;
        printButton.Click += OnPrintButtonClick;
        // 
        // saveButton
        // 
        resources.ApplyResources(saveButton, "saveButton");
        saveButton.Location = new Point(100, 3);
        saveButton.Margin = new Padding(4, 3, 4, 3);
        saveButton.Name = "saveButton";
        saveButton.Size = new Size(88, 27);
        saveButton.TabIndex = 2;
        saveButton.UseVisualStyleBackColor = true;
        saveButton.Click += OnSaveButtonClick;
        // 
        // nSplitter1
        // 
        nSplitter1.Dock = DockStyle.Right;
        nSplitter1.Location = new Point(496, 3);
        nSplitter1.Margin = new Padding(4, 3, 4, 3);
        nSplitter1.MinimumSize = new Size(5, 34);
        nSplitter1.Name = "nSplitter1";
        nSplitter1.Size = new Size(6, 835);
        nSplitter1.TabIndex = 27;
        nSplitter1.TabStop = false;
        // 
        // logPanel
        // 
        logPanel.AutoSize = true;
        logPanel.ColumnCount = 1;
        logPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        logPanel.Dock = DockStyle.Bottom;
        logPanel.Location = new Point(3, 838);
        logPanel.Margin = new Padding(4, 3, 4, 3);
        logPanel.Name = "logPanel";
        logPanel.RowCount = 1;
        logPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
        logPanel.Size = new Size(493, 0);
        logPanel.TabIndex = 29;
        // 
        // managerNTabControl
        // 
        managerNTabControl.Dock = DockStyle.Fill;
        managerNTabControl.Location = new Point(3, 3);
        managerNTabControl.Margin = new Padding(4, 3, 4, 3);
        managerNTabControl.Name = "managerNTabControl";
        managerNTabControl.Padding = new Padding(4, 24, 4, 4);
        managerNTabControl.Selectable = true;
        managerNTabControl.SelectedIndex = -1;
        managerNTabControl.Size = new Size(493, 835);
        managerNTabControl.TabIndex = 30;
        // 
        // ComponentManagerForm
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.FromArgb(230, 233, 240);
        CancelButton = closeNButton;
        ClientSize = new Size(1252, 841);
        Controls.Add(managerNTabControl);
        Controls.Add(logPanel);
        Controls.Add(nSplitter1);
        Controls.Add(tableLayoutPanel1);
        Margin = new Padding(4, 3, 4, 3);
        Name = "ComponentManagerForm";
        Padding = new Padding(3);
        WindowState = FormWindowState.Maximized;
        FormClosed += OnFormClosed;
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        metaDataPanel.ResumeLayout(false);
        metaDataPanel.PerformLayout();
        pdfControlsPanel.ResumeLayout(false);
        pdfControlsPanel.PerformLayout();
        pdfViewPanel.ResumeLayout(false);
        pdfButtonsPanel.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    private IContainer components;
    private TableLayoutPanel tableLayoutPanel1;
    private NButton closeNButton;
    private NSplitter nSplitter1;
    private TableLayoutPanel logPanel;
    private NTabControl managerNTabControl;
    private Panel metaDataPanel;
    private PdfViewerWrapper _docViewer;
    private FlowLayoutPanel pdfControlsPanel;
    private FlowLayoutPanel pdfButtonsPanel;
    private FlowLayoutPanel pdfViewPanel;
    private Button printButton;
    private Button saveButton;

    #endregion
}
