/*
 * A WinForms editor for a date, a time and a time zone that forwards every picker and combo change
 * to the presenter. The presenter pushes values back through UpdateDateTime and UpdateTimeZone.
 * The two sync check boxes switch between following the running local clock and zone, and editing
 * by hand. Read and Write run the presenter's device calls and keep both buttons disabled until
 * the call finishes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using RealTimeClockModule.ApplicationLayer;
using RealTimeClockModule.Properties;

namespace RealTimeClockModule.PresentationLayer;

public class DateTimeSettingsView : UserControl, IDateTimeSettingsView
{
    private readonly DateTimeSettingsPresenter _dateTimePresenter;

    #region Ctors and boilerplate code

    /// <summary>
    /// The parameterless constructor builds the controls first. In it the designer sets both sync
    /// boxes to checked before it attaches their handlers, so the handlers do not run while the
    /// presenter is still unset.
    /// </summary>
    public DateTimeSettingsView(DateTimeSettingsPresenter presenter) : this()
    {
        _dateTimePresenter = presenter;

        nComboBoxTimeZones.Items.AddRange(TimeZoneInfo.GetSystemTimeZones());

        // The presenter's setter shifts the model time by the difference in base offsets when the
        // selected zone differs. A zone that is not listed leaves no selection under Mono, and no
        // selection changes nothing.
        nComboBoxTimeZones.SelectedIndexChanged += (sender, args) =>
        {
            if (nComboBoxTimeZones.SelectedItem is TimeZoneInfo timeZone)
                _dateTimePresenter.TimeZone = timeZone;
        };

        // Both pickers feed the same combined value, so editing either one writes the full date
        // and time.
        datePicker.ValueChanged += (sender, args) => _dateTimePresenter.DateTime = GetDateTime();
        timePicker.ValueChanged += (sender, args) => _dateTimePresenter.DateTime = GetDateTime();
    }

    protected DateTimeSettingsView()
    {
        InitializeComponent();
    }
    
    #endregion

    private async void nButtonRead_Click(object sender, EventArgs e)
    {
        DisableRWButtons();
        // ReadDateTimeAsync catches every exception, so the lines after the await run whether or
        // not the read succeeded.
        await _dateTimePresenter.ReadDateTimeAsync();
        // Clearing both sync boxes runs their handlers, which enable the editors and stop the
        // timer, so the value just read is not advanced.
        nCheckBoxDateTimeSync.Checked = false;
        nCheckBoxTimeZoneSync.Checked = false;
        EnableRWButtons();
    }

    private async void nButtonWrite_Click(object sender, EventArgs e)
    {
        // The buttons stay disabled while a call is in flight, so a second read or write cannot
        // start on top of it.
        DisableRWButtons();
        await _dateTimePresenter.WriteDateTimeAsync();
        EnableRWButtons();
    }

    private void EnableRWButtons()
    {
        nButtonRead.Enabled = true;
        nButtonWrite.Enabled = true;
    }

    private void DisableRWButtons()
    {
        nButtonRead.Enabled = false;
        nButtonWrite.Enabled = false;
    }
    
    /// <summary>
    /// Each assignment raises the picker's ValueChanged when the value differs, which writes
    /// GetDateTime back to the presenter. After both assignments the model holds realDateTime's
    /// date and time of day.
    /// </summary>
    public void UpdateDateTime(DateTime realDateTime)
    {
        datePicker.Value = realDateTime;
        timePicker.Value = realDateTime;
    }

    public void UpdateTimeZone(TimeZoneInfo timeZone)
    {
        // Selecting an item raises SelectedIndexChanged, which calls the presenter's TimeZone
        // setter. That setter returns at once when the zone is already stored.
        nComboBoxTimeZones.SelectedItem = timeZone;
    }

    /// <summary>
    /// Takes the date from one picker and the time of day from the other. A date picker on some day
    /// D and a time picker at 14:30 give D at 14:30.
    /// </summary>
    private DateTime GetDateTime() => datePicker.Value.Date.Add(timePicker.Value.TimeOfDay);

    private void nCheckBoxDateTimeSync_CheckedChanged(object sender, EventArgs e)
    {
        datePicker.Enabled = !nCheckBoxDateTimeSync.Checked;
        timePicker.Enabled = !nCheckBoxDateTimeSync.Checked;
        // Checking resets the time to now, shifted into the chosen zone, and restarts the ticking.
        // Unchecking freezes the time so it can be edited.
        if (nCheckBoxDateTimeSync.Checked) _dateTimePresenter.SyncDateTime();
        else _dateTimePresenter.StopSyncDateTime();
    }

    private void nCheckBoxTimeZoneSync_CheckedChanged(object sender, EventArgs e)
    {
        nComboBoxTimeZones.Enabled = !nCheckBoxTimeZoneSync.Checked;
        // Unchecking only unlocks the combo and keeps the current zone. Checking moves the time
        // into the local zone and selects that zone.
        if (nCheckBoxTimeZoneSync.Checked) _dateTimePresenter.SyncTimeZone();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // InitializeComponent here never creates components, so it stays null and this call
            // does nothing.
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelDate = new System.Windows.Forms.Label();
            this.labelTime = new System.Windows.Forms.Label();
            this.datePicker = new System.Windows.Forms.DateTimePicker();
            this.timePicker = new System.Windows.Forms.DateTimePicker();
            this.nCheckBoxDateTimeSync = new Nevron.UI.WinForm.Controls.NCheckBox();
            this.labelTimeZone = new System.Windows.Forms.Label();
            this.nComboBoxTimeZones = new Nevron.UI.WinForm.Controls.NComboBox();
            this.nCheckBoxTimeZoneSync = new Nevron.UI.WinForm.Controls.NCheckBox();
            this.nButtonRead = new Nevron.UI.WinForm.Controls.NButton();
            this.nButtonWrite = new Nevron.UI.WinForm.Controls.NButton();
            this.nuiPanelMain = new Nevron.UI.WinForm.Controls.NUIPanel();
            this.nuiPanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelTitle.Location = new System.Drawing.Point(24, 22);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(112, 20);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = global::RealTimeClockModule.Properties.Resources.DateAndTime;
            // 
            // labelDate
            // 
            this.labelDate.AutoSize = true;
            this.labelDate.BackColor = System.Drawing.Color.Transparent;
            this.labelDate.Location = new System.Drawing.Point(25, 72);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(36, 13);
            this.labelDate.TabIndex = 1;
            this.labelDate.Text = global::RealTimeClockModule.Properties.Resources.Date;
            // 
            // labelTime
            // 
            this.labelTime.AutoSize = true;
            this.labelTime.BackColor = System.Drawing.Color.Transparent;
            this.labelTime.Location = new System.Drawing.Point(229, 72);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(43, 13);
            this.labelTime.TabIndex = 2;
            this.labelTime.Text = global::RealTimeClockModule.Properties.Resources.Time;
            // 
            // datePicker
            // 
            this.datePicker.Enabled = false;
            this.datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.datePicker.Location = new System.Drawing.Point(67, 66);
            this.datePicker.MaxDate = new System.DateTime(2135, 12, 31, 23, 59, 59, 0);
            this.datePicker.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.datePicker.Name = "datePicker";
            this.datePicker.Size = new System.Drawing.Size(118, 20);
            this.datePicker.TabIndex = 3;
            // 
            // timePicker
            // 
            this.timePicker.Enabled = false;
            this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.timePicker.Location = new System.Drawing.Point(278, 66);
            this.timePicker.MaxDate = new System.DateTime(2135, 12, 31, 23, 59, 59, 0);
            this.timePicker.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.timePicker.Name = "timePicker";
            this.timePicker.ShowUpDown = true;
            this.timePicker.Size = new System.Drawing.Size(83, 20);
            this.timePicker.TabIndex = 4;
            // 
            // nCheckBoxDateTimeSync
            // 
            this.nCheckBoxDateTimeSync.AutoSize = true;
            this.nCheckBoxDateTimeSync.ButtonProperties.BorderOffset = 2;
            this.nCheckBoxDateTimeSync.Checked = true;
            this.nCheckBoxDateTimeSync.CheckState = System.Windows.Forms.CheckState.Checked;
            this.nCheckBoxDateTimeSync.Location = new System.Drawing.Point(28, 101);
            this.nCheckBoxDateTimeSync.Name = "nCheckBoxDateTimeSync";
            this.nCheckBoxDateTimeSync.Size = new System.Drawing.Size(221, 17);
            this.nCheckBoxDateTimeSync.TabIndex = 5;
            this.nCheckBoxDateTimeSync.Text = global::RealTimeClockModule.Properties.Resources.SynchronizeDateAndTime;
            this.nCheckBoxDateTimeSync.TransparentBackground = true;
            this.nCheckBoxDateTimeSync.UseVisualStyleBackColor = false;
            this.nCheckBoxDateTimeSync.CheckedChanged += new System.EventHandler(this.nCheckBoxDateTimeSync_CheckedChanged);
            // 
            // labelTimeZone
            // 
            this.labelTimeZone.AutoSize = true;
            this.labelTimeZone.BackColor = System.Drawing.Color.Transparent;
            this.labelTimeZone.Location = new System.Drawing.Point(25, 154);
            this.labelTimeZone.Name = "labelTimeZone";
            this.labelTimeZone.Size = new System.Drawing.Size(81, 13);
            this.labelTimeZone.TabIndex = 6;
            this.labelTimeZone.Text = global::RealTimeClockModule.Properties.Resources.TimeZone;
            // 
            // nComboBoxTimeZones
            // 
            this.nComboBoxTimeZones.Enabled = false;
            this.nComboBoxTimeZones.ListProperties.ColumnOnLeft = false;
            this.nComboBoxTimeZones.Location = new System.Drawing.Point(28, 180);
            this.nComboBoxTimeZones.Name = "nComboBoxTimeZones";
            this.nComboBoxTimeZones.Size = new System.Drawing.Size(333, 22);
            this.nComboBoxTimeZones.TabIndex = 7;
            // 
            // nCheckBoxTimeZoneSync
            // 
            this.nCheckBoxTimeZoneSync.AutoSize = true;
            this.nCheckBoxTimeZoneSync.ButtonProperties.BorderOffset = 2;
            this.nCheckBoxTimeZoneSync.Checked = true;
            this.nCheckBoxTimeZoneSync.CheckState = System.Windows.Forms.CheckState.Checked;
            this.nCheckBoxTimeZoneSync.Location = new System.Drawing.Point(28, 217);
            this.nCheckBoxTimeZoneSync.Name = "nCheckBoxTimeZoneSync";
            this.nCheckBoxTimeZoneSync.Size = new System.Drawing.Size(223, 17);
            this.nCheckBoxTimeZoneSync.TabIndex = 8;
            this.nCheckBoxTimeZoneSync.Text = global::RealTimeClockModule.Properties.Resources.SynchronizeTimeZone;
            this.nCheckBoxTimeZoneSync.TransparentBackground = true;
            this.nCheckBoxTimeZoneSync.UseVisualStyleBackColor = false;
            this.nCheckBoxTimeZoneSync.CheckedChanged += new System.EventHandler(this.nCheckBoxTimeZoneSync_CheckedChanged);
            // 
            // nButtonRead
            // 
            this.nButtonRead.Location = new System.Drawing.Point(176, 265);
            this.nButtonRead.Name = "nButtonRead";
            this.nButtonRead.Size = new System.Drawing.Size(96, 23);
            this.nButtonRead.TabIndex = 9;
            this.nButtonRead.Text = global::RealTimeClockModule.Properties.Resources.Read;
            this.nButtonRead.UseVisualStyleBackColor = false;
            this.nButtonRead.Click += new System.EventHandler(this.nButtonRead_Click);
            // 
            // nButtonWrite
            // 
            this.nButtonWrite.Location = new System.Drawing.Point(28, 265);
            this.nButtonWrite.Name = "nButtonWrite";
            this.nButtonWrite.Size = new System.Drawing.Size(96, 23);
            this.nButtonWrite.TabIndex = 10;
            this.nButtonWrite.Text = global::RealTimeClockModule.Properties.Resources.Write;
            this.nButtonWrite.UseVisualStyleBackColor = false;
            this.nButtonWrite.Click += new System.EventHandler(this.nButtonWrite_Click);
            // 
            // nuiPanelMain
            // 
            this.nuiPanelMain.Controls.Add(this.nButtonWrite);
            this.nuiPanelMain.Controls.Add(this.nButtonRead);
            this.nuiPanelMain.Controls.Add(this.nCheckBoxTimeZoneSync);
            this.nuiPanelMain.Controls.Add(this.nComboBoxTimeZones);
            this.nuiPanelMain.Controls.Add(this.labelTimeZone);
            this.nuiPanelMain.Controls.Add(this.nCheckBoxDateTimeSync);
            this.nuiPanelMain.Controls.Add(this.timePicker);
            this.nuiPanelMain.Controls.Add(this.datePicker);
            this.nuiPanelMain.Controls.Add(this.labelTime);
            this.nuiPanelMain.Controls.Add(this.labelDate);
            this.nuiPanelMain.Controls.Add(this.labelTitle);
            this.nuiPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nuiPanelMain.Location = new System.Drawing.Point(0, 0);
            this.nuiPanelMain.Name = "nuiPanelMain";
            this.nuiPanelMain.Size = new System.Drawing.Size(419, 334);
            this.nuiPanelMain.TabIndex = 11;
            // 
            // DateTimeSettingsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.nuiPanelMain);
            this.Name = "DateTimeSettingsView";
            this.Size = new System.Drawing.Size(419, 334);
            this.nuiPanelMain.ResumeLayout(false);
            this.nuiPanelMain.PerformLayout();
            this.ResumeLayout(false);
            
    }

    #endregion

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelTitle;
    private System.Windows.Forms.Label labelDate;
    private System.Windows.Forms.Label labelTime;
    private System.Windows.Forms.DateTimePicker datePicker;
    private System.Windows.Forms.DateTimePicker timePicker;
    private Nevron.UI.WinForm.Controls.NCheckBox nCheckBoxDateTimeSync;
    private System.Windows.Forms.Label labelTimeZone;
    private Nevron.UI.WinForm.Controls.NComboBox nComboBoxTimeZones;
    private Nevron.UI.WinForm.Controls.NCheckBox nCheckBoxTimeZoneSync;
    private Nevron.UI.WinForm.Controls.NButton nButtonRead;
    private Nevron.UI.WinForm.Controls.NButton nButtonWrite;
    private Nevron.UI.WinForm.Controls.NUIPanel nuiPanelMain;
}
