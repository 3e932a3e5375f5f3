/*
 * Edits a clock value through a date limited to the value's own year, a time of day to the second,
 * and five check boxes for second, minute, hour, day and month. The constructor loads the boxes
 * from the value's Mask, and the pickers are filled on Load. Nothing is written back until OnLeave
 * runs, either on Leave or when the control is removed from its parent. OnLeave then overwrites
 * both Date and Mask from the current state of every picker and box.
 */
using ProgramRelayFBD.DomainLayer.Exceptions;
using ProgramRelayFBD;
using ProgramRelayFBD.Properties;
using Nevron.UI.WinForm.Controls;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public class SettingClockControl : UserControl
    {
        private ValuePropertyClock value;
        private IContainer components;
        private NCheckBox checkUseSec;
        private Label label2;
        private Label label1;
        private NDateTimePicker timePicker;
        private NCheckBox checkUseMin;
        private NCheckBox checkUseHour;
        private NCheckBox checkUseDay;
        private NCheckBox checkUseMon;
        private DateTimePicker datePicker;

        internal ValuePropertyClock Value => value;

        public SettingClockControl(object value)
        {
            InitializeComponent();
            checkUseSec.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkUseMin.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkUseHour.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkUseDay.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkUseMon.Palette = Program.MainForm.nuiManagerController1.Palette;
            // The argument must be a ValuePropertyClock, because this cast throws for any other
            // type.
            this.value = (ValuePropertyClock)value;
            // Under Mono the editor does not lose the focus when its drop-down closes; it is only
            // taken off the drop-down, so that writes the value too.
            ParentChanged += (sender, args) =>
            {
                if (Parent == null)
                    OnLeave(sender, args);
            };
            // A box is checked when its bit is clear in Mask: with Mask = second | minute, the
            // second and minute boxes start unchecked and the other three start checked.
            checkUseSec.Checked = !((Value.Mask & ValuePropertyClock.UseMask.second) != 0);
            checkUseMin.Checked = !((Value.Mask & ValuePropertyClock.UseMask.minute) != 0);
            checkUseHour.Checked = !((Value.Mask & ValuePropertyClock.UseMask.hour) != 0);
            checkUseDay.Checked = !((Value.Mask & ValuePropertyClock.UseMask.day) != 0);
            checkUseMon.Checked = !((Value.Mask & ValuePropertyClock.UseMask.month) != 0);
            // Without UsingMask the boxes still show the mask but cannot be changed, so OnLeave
            // writes the same five bits back.
            if (!Value.UsingMask)
            {
                checkUseSec.Enabled = false;
                checkUseMin.Enabled = false;
                checkUseHour.Enabled = false;
                checkUseDay.Enabled = false;
                checkUseMon.Enabled = false;
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            var date = Value.Date;
            // Limiting the range to the year of Date lets the user change month and day but never
            // the year.
            datePicker.MinDate = new DateTime(date.Year, 1, 1, 0, 0, 0);
            datePicker.MaxDate = new DateTime(date.Year, 12, 31, 23, 59, 59);
            datePicker.Value = date;
            // OnLeave reads only the hour, minute and second of timePicker, so its date part has
            // no effect.
            timePicker.Value = date;
        }

        /// <summary>
        /// Edits reach the value only when the control loses focus or leaves its drop-down.
        /// </summary>
        private void OnLeave(object sender, EventArgs e)
        {
            // The day comes from datePicker and the time of day from timePicker; any milliseconds
            // in the old Date are dropped.
            Value.Date = new DateTime(datePicker.Value.Year, datePicker.Value.Month, datePicker.Value.Day,
                timePicker.Value.Hour, timePicker.Value.Minute,
                timePicker.Value.Second);
            // Each unchecked box sets its bit, so the new Mask holds only these five bits and any
            // other bit it held before is cleared.
            Value.Mask = (checkUseSec.Checked ? 0x00 : ValuePropertyClock.UseMask.second) |
                (checkUseMin.Checked ? 0x00 : ValuePropertyClock.UseMask.minute) |
                (checkUseHour.Checked ? 0x00 : ValuePropertyClock.UseMask.hour) |
                (checkUseDay.Checked ? 0x00 : ValuePropertyClock.UseMask.day) |
                (checkUseMon.Checked ? 0x00 : ValuePropertyClock.UseMask.month);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SettingClockControl));
            checkUseSec = new NCheckBox();
            label2 = new Label();
            label1 = new Label();
            timePicker = new NDateTimePicker();
            checkUseMin = new NCheckBox();
            checkUseHour = new NCheckBox();
            checkUseDay = new NCheckBox();
            checkUseMon = new NCheckBox();
            datePicker = new DateTimePicker();
            SuspendLayout();
            // 
            // checkUseSec
            // 
            resources.ApplyResources(checkUseSec, "checkUseSec");
            checkUseSec.ButtonProperties.BorderOffset = 2;
            checkUseSec.Name = "checkUseSec";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // timePicker
            // 
            timePicker.BackColor = Color.FromArgb(245, 245, 245);
            timePicker.CalendarForeColor = Color.FromArgb(0, 0, 0);
            timePicker.CalendarMonthBackground = Color.FromArgb(235, 235, 235);
            timePicker.CalendarTitleBackColor = Color.FromArgb(76, 76, 76);
            timePicker.CalendarTitleForeColor = Color.FromArgb(242, 242, 242);
            timePicker.CalendarTrailingForeColor = Color.FromArgb(153, 153, 153);
            timePicker.Cursor = Cursors.Default;
            resources.ApplyResources(timePicker, "timePicker");
            timePicker.ForeColor = Color.FromArgb(0, 0, 0);
            timePicker.Format = DateTimePickerFormat.Custom;
            timePicker.Name = "timePicker";
            timePicker.ShowUpDown = true;
            // 
            // checkUseMin
            // 
            resources.ApplyResources(checkUseMin, "checkUseMin");
            checkUseMin.ButtonProperties.BorderOffset = 2;
            checkUseMin.Name = "checkUseMin";
            // 
            // checkUseHour
            // 
            resources.ApplyResources(checkUseHour, "checkUseHour");
            checkUseHour.ButtonProperties.BorderOffset = 2;
            checkUseHour.Name = "checkUseHour";
            // 
            // checkUseDay
            // 
            resources.ApplyResources(checkUseDay, "checkUseDay");
            checkUseDay.ButtonProperties.BorderOffset = 2;
            checkUseDay.Name = "checkUseDay";
            // 
            // checkUseMon
            // 
            resources.ApplyResources(checkUseMon, "checkUseMon");
            checkUseMon.ButtonProperties.BorderOffset = 2;
            checkUseMon.Name = "checkUseMon";
            // 
            // datePicker
            // 
            datePicker.Format = DateTimePickerFormat.Short;
            resources.ApplyResources(datePicker, "datePicker");
            datePicker.Name = "datePicker";
            // 
            // SettingClockControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(datePicker);
            Controls.Add(checkUseMon);
            Controls.Add(checkUseHour);
            Controls.Add(checkUseDay);
            Controls.Add(checkUseMin);
            Controls.Add(checkUseSec);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(timePicker);
            Name = "SettingClockControl";
            Load += OnLoad;
            Leave += OnLeave;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
