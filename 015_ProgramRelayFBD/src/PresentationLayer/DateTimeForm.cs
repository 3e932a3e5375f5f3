/*
 * Dialog that reads, sets and corrects a device's real-time clock through the main form's Device.
 * A date picker and a time picker hold the value. Reading copies the device clock into them, and
 * writing combines them into one DateTime sent as the RTC parameter. While synchronization is
 * checked, a WinForms timer advances both pickers each second from the computer clock. The
 * correction box turns a number into a signed byte sent as CCAL.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.TransportLevel;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Helpers;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;

namespace ProgramRelayFBD.PresentationLayer
{
	public class DateTimeForm : Nevron.UI.WinForm.Controls.NForm
	{
		/// <summary>
		/// Main form whose Device performs every read and write here.
		/// </summary>
		private Form1 ptrForm;
		private System.ComponentModel.IContainer components = null;
		private Nevron.UI.WinForm.Controls.NButton buttonHelp;
		private Nevron.UI.WinForm.Controls.NButton buttonCancel;
		private Nevron.UI.WinForm.Controls.NGroupBox nGroupBox2;
		private Nevron.UI.WinForm.Controls.NDateTimePicker datePicker;
		private Nevron.UI.WinForm.Controls.NDateTimePicker timePicker;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private Nevron.UI.WinForm.Controls.NButton nButton1;
		private Nevron.UI.WinForm.Controls.NButton nButton2;
		private System.Windows.Forms.Timer timer;
		private Nevron.UI.WinForm.Controls.NCheckBox checkSynchronize;
		private Nevron.UI.WinForm.Controls.NGroupBox nGroupBox1;
		private Nevron.UI.WinForm.Controls.NGroupBox nGroupBox3;
		private System.Windows.Forms.Label label3;
		private Nevron.UI.WinForm.Controls.NButton nButton3;
		private Nevron.UI.WinForm.Controls.NTextBox textCorrection;
		private System.Windows.Forms.Label label4;
		
		/// <summary>
		/// These parameters are reused across clicks; their Value carries the text going to or
		/// coming from the device.
		/// </summary>
		Parameter rtc = new Parameter("RTC", typeof(TypeRealTime));
		Parameter ccal = new Parameter("CCAL", typeof(SByte));
		public DateTimeForm(Form1 form)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Установка текста для подсказок
			this.nButton1.ButtonProperties.TooltipInfo.ContentText = Resources.ReadDateAndTime;
			this.nButton2.ButtonProperties.TooltipInfo.ContentText = Resources.WriteDateAndTimeToDevice;
			this.checkSynchronize.ButtonProperties.TooltipInfo.ContentText = Resources.SynchronizeDateAndTimeWithComputer;
			this.nButton3.ButtonProperties.TooltipInfo.ContentText = Resources.WriteTimeCorrect;

			// Указатель на основную форму
			ptrForm = form;
		}

		private void OnReadTime( object sender, System.EventArgs e )
		{
			try 
			{
				if(ptrForm.Device.OpenAndRead(rtc)) 
				{
					DateTime d;
					// The parse result is ignored, so device text that does not parse leaves d at
					// DateTime.MinValue.
					DateTime.TryParse(rtc.Value, out d);
					// Synchronization is switched off first so the next timer tick does not
					// replace the value just read.
					if(checkSynchronize.Checked)
					{
						checkSynchronize.Checked = false;
						SetSynchronize(false);
					}
					datePicker.Value = timePicker.Value = d;
				}
			}
			catch(ArgumentOutOfRangeException aex)
			{
				MessageBoxEx.Show(aex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
			}
			catch(Exception ex)
			{
				MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
			}
		}

		private void OnWriteTime( object sender, System.EventArgs e )
		{
			try 
			{
				// Year, month and day come from the date picker and hour, minute and second from
				// the time picker; milliseconds are dropped.
				DateTime dt = new DateTime(datePicker.Value.Year, datePicker.Value.Month, datePicker.Value.Day, timePicker.Value.Hour, timePicker.Value.Minute, timePicker.Value.Second);
				// The text uses the current culture's default date-time format.
				rtc.Value = dt.ToString();
				if(!ptrForm.Device.OpenAndWrite(rtc)) 
					throw new Exception();
			}
			catch(ArgumentOutOfRangeException)
			{
				MessageBoxEx.Show( Resources.String416, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
			}
			catch(Exception)
			{
				MessageBoxEx.Show( Resources.String417, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this );
			}
		}

		private void OnTimer( object sender, System.EventArgs e )
		{
			System.Windows.Forms.Timer t = (System.Windows.Forms.Timer)sender;
			timePicker.Value =  timePicker.Value.AddSeconds(1);
			datePicker.Value = datePicker.Value.AddSeconds(1);
			// Only the first tick after SetSynchronize has a shorter interval. Resetting it to
			// 1000 keeps later ticks on whole-second steps.
			if(t.Interval != 1000)
			{
				t.Stop();
				t.Interval = 1000;
				t.Start();
			}
		}

		private void OnFormClosed( object sender, System.Windows.Forms.FormClosedEventArgs e )
		{
			// Stopping the timer keeps ticks from reaching the pickers after the dialog has
			// closed.
			if(timer.Enabled)
				timer.Stop();
		}

		private void SetSynchronize(bool enabled)
		{
			
			if(enabled)
			{
				var now = DateTime.Now;
				// The first tick waits for the rest of the current second; at 12:00:00.250 the
				// interval is 750 ms.
				timer.Interval = 1000 - now.Millisecond;
				timer.Start();
				timePicker.Value = datePicker.Value = now;
				// The pickers are locked while they follow the computer clock.
				timePicker.Enabled = datePicker.Enabled = false;
			}
			else
			{
				timePicker.Enabled = datePicker.Enabled = true;
				timer.Stop();
			}
		}

		private void OnCLickCheckSynchronize( object sender, System.EventArgs e )
		{
			SetSynchronize(checkSynchronize.Checked);
		}

		private void OnWriteCorrection( object sender, System.EventArgs e )
		{
			SByte aa = 0;
			// Text that is not a number in the current culture is reported as a failed writing.
			if(!float.TryParse(textCorrection.Text, out float f))
			{
				MessageBoxEx.Show(Resources.String418, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
				return;
			}
			// Negative values are clamped to -331.7 and scaled by 10.7; positive ones are clamped
			// to 165.85 and scaled by 5.35. The cast truncates toward zero. For -100,
			// (-105.35)/10.7 ≈ -9.85 gives -9, and for 10, 12.675/5.35 ≈ 2.37 gives 2. The limits
			// give -31 and 31.
			if(f < 0)
			{
				if(f < -331.7)
					f = -331.7f;
				aa = (System.SByte)((f - 5.35f) / 10.7f);
			}
			else if(f >= 0)
			{
				if(f > 165.85)
					f = 165.85f;
				aa = (System.SByte)((f + 2.675f) / 5.35f);
			}
			try
			{
				ccal.Value = aa.ToString();
				if (!ptrForm.Device.OpenAndWrite(ccal))
					throw new Exception(Resources.String418 + ccal.Error);
			}
			catch(Exception ex)
			{
				MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
			}

		}

		/// <summary>
		/// Освобождение занятых ресурсов приложения
		/// </summary>
		/// <param name="disposing">true, если управляемые ресурсы должны быть освобождены</param>
		protected override void Dispose( bool disposing )
		{
			// The timer was created in components, so disposing components also disposes the
			// timer.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Обязательный метод для поддержки конструктора - не изменяйте
		/// содержимое данного метода при помощи редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateTimeForm));
			this.buttonHelp = new Nevron.UI.WinForm.Controls.NButton();
			this.buttonCancel = new Nevron.UI.WinForm.Controls.NButton();
			this.nGroupBox2 = new Nevron.UI.WinForm.Controls.NGroupBox();
			this.datePicker = new Nevron.UI.WinForm.Controls.NDateTimePicker();
			this.timePicker = new Nevron.UI.WinForm.Controls.NDateTimePicker();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.nButton1 = new Nevron.UI.WinForm.Controls.NButton();
			this.nButton2 = new Nevron.UI.WinForm.Controls.NButton();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.checkSynchronize = new Nevron.UI.WinForm.Controls.NCheckBox();
			this.nGroupBox1 = new Nevron.UI.WinForm.Controls.NGroupBox();
			this.nGroupBox3 = new Nevron.UI.WinForm.Controls.NGroupBox();
			this.textCorrection = new Nevron.UI.WinForm.Controls.NTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.nButton3 = new Nevron.UI.WinForm.Controls.NButton();
			this.nGroupBox1.SuspendLayout();
			this.nGroupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.UseVisualStyleBackColor = false;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// nGroupBox2
			// 
			resources.ApplyResources(this.nGroupBox2, "nGroupBox2");
			this.nGroupBox2.Name = "nGroupBox2";
			this.nGroupBox2.TabStop = false;
			// 
			// datePicker
			// 
			this.datePicker.BackColor = System.Drawing.Color.FromArgb(245, 245, 245);
			this.datePicker.CalendarForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.datePicker.CalendarMonthBackground = System.Drawing.Color.FromArgb(235, 235, 235);
			this.datePicker.CalendarTitleBackColor = System.Drawing.Color.FromArgb(76, 76, 76);
			this.datePicker.CalendarTitleForeColor = System.Drawing.Color.FromArgb(242, 242, 242);
			this.datePicker.CalendarTrailingForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
			this.datePicker.Cursor = System.Windows.Forms.Cursors.Default;
			this.datePicker.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			resources.ApplyResources(this.datePicker, "datePicker");
			this.datePicker.Name = "datePicker";
			this.datePicker.Value = new System.DateTime(2002, 12, 31, 0, 0, 0, 0);
			// 
			// timePicker
			// 
			this.timePicker.BackColor = System.Drawing.Color.FromArgb(245, 245, 245);
			this.timePicker.CalendarForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.timePicker.CalendarMonthBackground = System.Drawing.Color.FromArgb(235, 235, 235);
			this.timePicker.CalendarTitleBackColor = System.Drawing.Color.FromArgb(76, 76, 76);
			this.timePicker.CalendarTitleForeColor = System.Drawing.Color.FromArgb(242, 242, 242);
			this.timePicker.CalendarTrailingForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
			this.timePicker.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.timePicker, "timePicker");
			this.timePicker.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.timePicker.Name = "timePicker";
			this.timePicker.ShowUpDown = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// nButton1
			// 
			resources.ApplyResources(this.nButton1, "nButton1");
			this.nButton1.Name = "nButton1";
			this.nButton1.UseVisualStyleBackColor = false;
			this.nButton1.Click += new System.EventHandler(this.OnReadTime);
			// 
			// nButton2
			// 
			resources.ApplyResources(this.nButton2, "nButton2");
			this.nButton2.Name = "nButton2";
			this.nButton2.UseVisualStyleBackColor = false;
			this.nButton2.Click += new System.EventHandler(this.OnWriteTime);
			// 
			// timer
			// 
			this.timer.Interval = 1000;
			this.timer.Tick += new System.EventHandler(this.OnTimer);
			// 
			// checkSynchronize
			// 
			resources.ApplyResources(this.checkSynchronize, "checkSynchronize");
			// 
			// checkSynchronize.ButtonProperties
			// 
			this.checkSynchronize.ButtonProperties.BorderOffset = 2;
			this.checkSynchronize.Name = "checkSynchronize";
			this.checkSynchronize.Click += new System.EventHandler(this.OnCLickCheckSynchronize);
			// 
			// nGroupBox1
			// 
			this.nGroupBox1.Controls.Add(this.timePicker);
			this.nGroupBox1.Controls.Add(this.checkSynchronize);
			this.nGroupBox1.Controls.Add(this.datePicker);
			this.nGroupBox1.Controls.Add(this.nButton2);
			this.nGroupBox1.Controls.Add(this.nButton1);
			this.nGroupBox1.Controls.Add(this.label1);
			this.nGroupBox1.Controls.Add(this.label2);
			resources.ApplyResources(this.nGroupBox1, "nGroupBox1");
			this.nGroupBox1.Name = "nGroupBox1";
			this.nGroupBox1.Style = Nevron.UI.WinForm.Controls.GroupBoxStyle.Factored;
			this.nGroupBox1.TabStop = false;
			// 
			// nGroupBox3
			// 
			this.nGroupBox3.Controls.Add(this.textCorrection);
			this.nGroupBox3.Controls.Add(this.label4);
			this.nGroupBox3.Controls.Add(this.label3);
			this.nGroupBox3.Controls.Add(this.nButton3);
			resources.ApplyResources(this.nGroupBox3, "nGroupBox3");
			this.nGroupBox3.Name = "nGroupBox3";
			this.nGroupBox3.Style = Nevron.UI.WinForm.Controls.GroupBoxStyle.Factored;
			this.nGroupBox3.TabStop = false;
			// 
			// textCorrection
			// 
			resources.ApplyResources(this.textCorrection, "textCorrection");
			this.textCorrection.Name = "textCorrection";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// nButton3
			// 
			resources.ApplyResources(this.nButton3, "nButton3");
			this.nButton3.Name = "nButton3";
			this.nButton3.UseVisualStyleBackColor = false;
			this.nButton3.Click += new System.EventHandler(this.OnWriteCorrection);
			// 
			// DateTimeForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.nGroupBox3);
			this.Controls.Add(this.nGroupBox1);
			this.Controls.Add(this.nGroupBox2);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonHelp);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DateTimeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
			this.nGroupBox1.ResumeLayout(false);
			this.nGroupBox1.PerformLayout();
			this.nGroupBox3.ResumeLayout(false);
			this.nGroupBox3.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
