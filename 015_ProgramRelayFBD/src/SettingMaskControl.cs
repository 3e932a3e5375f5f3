/*
 * Edits a set of weekdays held in an IValueProperty through seven check boxes, Monday to Sunday.
 * The constructor reads the property's Value as ElementClockWeek.Week and checks each box whose
 * day bit is set. OnLeave rebuilds the set from the boxes and stores it; it runs both on Leave and
 * when the control is taken off its parent. If the argument is not an IValueProperty, all boxes
 * start unchecked and nothing is written back.
 */
using ProgramRelayFBD.DomainLayer.Exceptions;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD;
using ProgramRelayFBD.Properties;
using Nevron.UI.WinForm.Controls;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public class SettingMaskControl : UserControl
    {
        private IValueProperty property;
        private IContainer components;
        private NCheckBox checkWeek5;
        private NCheckBox checkWeek3;
        private NCheckBox checkWeek4;
        private NCheckBox checkWeek2;
        private NCheckBox checkWeek1;
        private NCheckBox checkWeek6;
        private NCheckBox checkWeek7;

        public SettingMaskControl(object value)
        {
            InitializeComponent();
            // All seven boxes take the palette of the main form's nuiManagerController1.
            checkWeek1.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek2.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek3.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek4.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek5.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek6.Palette = Program.MainForm.nuiManagerController1.Palette;
            checkWeek7.Palette = Program.MainForm.nuiManagerController1.Palette;
            // The as cast yields null for any other type instead of throwing, and both the
            // constructor and OnLeave check for that null.
            property = value as IValueProperty;
            // Under Mono the editor does not lose the focus when its drop-down closes; it is only
            // taken off the drop-down, so that writes the value too.
            ParentChanged += (sender, args) =>
            {
                if (Parent == null)
                    OnLeave(sender, args);
            };
            if (property != null)
            {
                // The stored object is unboxed as Week and each day bit sets one box: Value 0x0C,
                // Tuesday (0x04) plus Wednesday (0x08), starts boxes 2 and 3 checked.
                var week = (ElementClockWeek.Week)property.Value;
                checkWeek1.Checked = (week & ElementClockWeek.Week.Monday) != 0;
                checkWeek2.Checked = (week & ElementClockWeek.Week.Tuesday) != 0;
                checkWeek3.Checked = (week & ElementClockWeek.Week.Wednesday) != 0;
                checkWeek4.Checked = (week & ElementClockWeek.Week.Thursday) != 0;
                checkWeek5.Checked = (week & ElementClockWeek.Week.Friday) != 0;
                checkWeek6.Checked = (week & ElementClockWeek.Week.Saturday) != 0;
                checkWeek7.Checked = (week & ElementClockWeek.Week.Sunday) != 0;
            }
        }

        /// <summary>
        /// The set is written back only when the control loses focus or leaves its drop-down.
        /// </summary>
        private void OnLeave(object sender, EventArgs e)
        {

            // The value is built from the Week bits: Monday (0x02) for checkWeek1, doubling up to
            // Sunday (0x80) for checkWeek7. Bit 0x01 is never set. For example, boxes 1 and 5
            // give 0x02 | 0x20 = 0x22, and no box checked gives 0.
            var value = (checkWeek1.Checked ? ElementClockWeek.Week.Monday : 0) |
            (checkWeek2.Checked ? ElementClockWeek.Week.Tuesday : 0) |
            (checkWeek3.Checked ? ElementClockWeek.Week.Wednesday : 0) |
            (checkWeek4.Checked ? ElementClockWeek.Week.Thursday : 0) |
            (checkWeek5.Checked ? ElementClockWeek.Week.Friday : 0) |
            (checkWeek6.Checked ? ElementClockWeek.Week.Saturday : 0) |
            (checkWeek7.Checked ? ElementClockWeek.Week.Sunday : 0);
            if (property != null)
            {
                // The set is stored on every leave, even when no box changed, and any bit outside
                // the seven day bits in the old value is dropped.
                property.Value = value;
            }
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
            var resources = new ComponentResourceManager(typeof(SettingMaskControl));
            checkWeek5 = new NCheckBox();
            checkWeek3 = new NCheckBox();
            checkWeek4 = new NCheckBox();
            checkWeek2 = new NCheckBox();
            checkWeek1 = new NCheckBox();
            checkWeek6 = new NCheckBox();
            checkWeek7 = new NCheckBox();
            SuspendLayout();
            // 
            // checkWeek5
            // 
            resources.ApplyResources(checkWeek5, "checkWeek5");
            checkWeek5.ButtonProperties.BorderOffset = 2;
            checkWeek5.Name = "checkWeek5";
            // 
            // checkWeek3
            // 
            resources.ApplyResources(checkWeek3, "checkWeek3");
            checkWeek3.ButtonProperties.BorderOffset = 2;
            checkWeek3.Name = "checkWeek3";
            // 
            // checkWeek4
            // 
            resources.ApplyResources(checkWeek4, "checkWeek4");
            checkWeek4.ButtonProperties.BorderOffset = 2;
            checkWeek4.Name = "checkWeek4";
            // 
            // checkWeek2
            // 
            resources.ApplyResources(checkWeek2, "checkWeek2");
            checkWeek2.ButtonProperties.BorderOffset = 2;
            checkWeek2.Name = "checkWeek2";
            // 
            // checkWeek1
            // 
            resources.ApplyResources(checkWeek1, "checkWeek1");
            checkWeek1.ButtonProperties.BorderOffset = 2;
            checkWeek1.Name = "checkWeek1";
            // 
            // checkWeek6
            // 
            resources.ApplyResources(checkWeek6, "checkWeek6");
            checkWeek6.ButtonProperties.BorderOffset = 2;
            checkWeek6.Name = "checkWeek6";
            // 
            // checkWeek7
            // 
            resources.ApplyResources(checkWeek7, "checkWeek7");
            checkWeek7.ButtonProperties.BorderOffset = 2;
            checkWeek7.Name = "checkWeek7";
            // 
            // SettingMaskControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(checkWeek7);
            Controls.Add(checkWeek6);
            Controls.Add(checkWeek5);
            Controls.Add(checkWeek3);
            Controls.Add(checkWeek4);
            Controls.Add(checkWeek2);
            Controls.Add(checkWeek1);
            Name = "SettingMaskControl";
            Leave += OnLeave;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
