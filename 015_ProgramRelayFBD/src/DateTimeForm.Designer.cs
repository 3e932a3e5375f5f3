namespace ProgramRelayFBD
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Nevron.UI.WinForm.Controls;
	using Jalmenex.ExternalInterfaces;
	using ProgramRelayFBD.Properties;

	/// <summary>
	/// Форма чтения, установки и коррекции часов реального времени ПР.
	/// </summary>
	public class DateTimeForm : NForm
	{
		/// <summary>
		/// Главная форма приложения.
		/// </summary>
		private Form1 ptrForm;

		/// <summary>
		/// Контейнер компонентов формы.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// NButton, для нажатия при вызове от F1.
		/// </summary>
		private NButton buttonHelp = null;

		/// <summary>
		///  NButton, для сброса действий.
		/// </summary>
		private NButton buttonCancel = null;

		/// <summary>
		///  Реквезит время/дата.
		/// </summary>
		private NGroupBox nGroupBox2 = null;

		/// <summary>
		///  Указатель даты.
		/// </summary>
		private NDateTimePicker datePicker = null;

		/// <summary>
		///  Указатель времени.
		/// </summary>
		private NDateTimePicker timePicker = null;

		/// <summary>
		/// Строка даты.
		/// </summary>
		private Label label1 = null;

		/// <summary>
		/// Строка времени.
		/// </summary>
		private Label label2 = null;

		/// <summary>
		/// Кнопка чтения времени и даты.
		/// </summary>
		private NButton nButton1 = null;

		/// <summary>
		/// Кнопка записи времени и даты.
		/// </summary>
		private NButton nButton2 = null;

		/// <summary>
		/// Таймер для синхронизации с ПК.
		/// </summary>
		private Timer timer = null;

		/// <summary>
		/// RTC.
		/// </summary>
		private Parameter rtc = new Parameter("RTC", typeof(TypeRealTime));

		/// <summary>
		/// Синхронизация ПР и ПК.
		/// </summary>
		private NCheckBox checkSynchronize = null;

		/// <summary>
		/// Группа с выбором даты и времени.
		/// </summary>
		private NGroupBox nGroupBox1 = null;

		/// <summary>
		///  Группа с коррекцией РВ.
		/// </summary>
		private NGroupBox nGroupBox3 = null;

		/// <summary>
		///  Поле для текста с коррекцией времени.
		/// </summary>
		private NTextBox textCorrection = null;

		/// <summary>
		///  Строка для мсек.
		/// </summary>
		private Label label4 = null;

		/// <summary>
		///  Строка с коррекцией времени.
		/// </summary>
		private Label label3 = null;

		/// <summary>
		///  Для записи коррекции времени в ПР.
		/// </summary>
		private NButton nButton3 = null;

		/// <summary>
		/// Параметр ПР. Коррекция хода часов RTC.
		/// </summary>
		private Parameter ccal = new Parameter("CCAL", typeof(sbyte));

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeForm"/> class.
		/// </summary>
		/// <param name="form">главная форма.</param>
		public DateTimeForm(Form1 form)
		{
			this.InitializeComponent();
			this.nButton1.ButtonProperties.TooltipInfo.ContentText = Resources.ReadDateAndTime;
			this.nButton2.ButtonProperties.TooltipInfo.ContentText = Resources.WriteDateAndTimeToDevice;
			this.checkSynchronize.ButtonProperties.TooltipInfo.ContentText = Resources.SynchronizeDateAndTimeWithComputer;
			this.nButton3.ButtonProperties.TooltipInfo.ContentText = Resources.WriteTimeCorrect;
			this.ptrForm = form;
		}

		/// <summary>
		///  Кнопка для чтения времени и даты.
		/// </summary>
		/// <param name="sender">sender, кнопка.</param>
		/// <param name="e">e.</param>
		private void OnReadTime(object sender, EventArgs e)
		{
			try
			{
				if (this.ptrForm.Device.ReadParameter(this.rtc))
				{
						DateTime.TryParse(this.rtc.Value, out var dt);
						if (this.checkSynchronize.Checked)
						{
							this.checkSynchronize.Checked = false;
							this.SetSynchronize(false);
						}

						this.datePicker.Value = dt;
						this.timePicker.Value = dt;
				}
			}
			catch (ArgumentOutOfRangeException ex)
			{
				MessageBoxEx.Show(this, ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
			}
			catch (Exception ex)
			{
				MessageBoxEx.Show(this, ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
			}
		}

		/// <summary>
		/// Кнопка, для записи значений в ПР.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">e.</param>
		private void OnWriteTime(object sender, EventArgs e)
		{
			try
			{
				DateTime newDt = new DateTime(this.datePicker.Value.Year, this.datePicker.Value.Month, this.datePicker.Value.Day, this.timePicker.Value.Hour, this.timePicker.Value.Minute, this.timePicker.Value.Second);
				this.rtc.Value = newDt.ToString();
				bool res = this.ptrForm.Device.WriteParameter(this.rtc);
				if (!res)
				{
					throw new Exception();
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				MessageBoxEx.Show(this, Resources.String416, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
			}
			catch (Exception)
			{
				MessageBoxEx.Show(this, Resources.String417, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
			}
		}

		/// <summary>
		/// Срабатывает при срабатывании таймера.
		/// Будет срабатывать каждую секунду.
		/// </summary>
		/// <param name="sender">sender, тики таймера.</param>
		/// <param name="e">e.</param>
		private void OnTimer(object sender, EventArgs e)
		{
			Timer clock = (Timer)sender;
			this.timePicker.Value = this.timePicker.Value.AddSeconds(1);
			this.datePicker.Value = this.datePicker.Value.AddSeconds(1);
			if (clock.Interval != 1000)
			{
				clock.Stop();
				clock.Interval = 1000;
				clock.Start();
			}
		}

		/// <summary>
		///  Срабатывает, если закрывается окно.
		/// </summary>
		/// <param name="sender">.</param>
		/// <param name="e">.</param>
		private void OnFormClosed(object sender, FormClosedEventArgs e)
		{
			if (this.timer.Enabled)
			{
				this.timer.Stop();
			}
		}

		/// <summary>
		///  PLC синхронизация с ПК.
		/// </summary>
		/// <param name="enabled">включение.</param>
		private void SetSynchronize(bool enabled)
		{
			if (enabled)
			{
				DateTime tm = DateTime.Now;
				this.timer.Interval = 1000 - tm.Millisecond;
				this.timer.Start();
				this.timePicker.Value = tm;
				this.datePicker.Value = tm;
				this.timePicker.Enabled = false;
				this.datePicker.Enabled = false;
			}
			else
			{
				this.timePicker.Enabled = true;
				this.datePicker.Enabled = true;
				this.timer.Stop();
			}
		}

		/// <summary>
		/// Событие нажатия кнопки синхронизации.
		/// </summary>
		/// <param name="sender">sender, нажатие.</param>
		/// <param name="e">e.</param>
		private void OnCLickCheckSynchronize(object sender, EventArgs e)
		{
			this.SetSynchronize(this.checkSynchronize.Checked);
		}

		/// <summary>
		/// Запись коррекции времени.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">e.</param>
		private void OnWriteCorrection(object sender, EventArgs e)
		{
			sbyte ccValue = 0;
			float ccFloatValue;
			try
			{
				ccFloatValue = Convert.ToSingle(this.textCorrection.Text);
			}
			catch (Exception ex)
			{
				MessageBoxEx.Show(this, ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
				return;
			}

			if (ccFloatValue < 0)
			{
				if (ccFloatValue < -331.7f)
				{
					ccFloatValue = -331.7f;
				}

				ccValue = (sbyte)((ccFloatValue - 5.35f) / 10.7f);
			}
			else if (ccFloatValue >= 0)
			{
				if (ccFloatValue > 165.85f)
				{
					ccFloatValue = 165.85f;
				}

				ccValue = (sbyte)((ccFloatValue + 2.675f) / 5.35f);
			}

			try
			{
				this.ccal.Value = ccValue.ToString();
				bool res = this.ptrForm.Device.WriteParameter(this.ccal);
				if (!res)
				{
					throw new Exception(Resources.String418 + this.ccal.Error);
				}
			}
			catch (Exception ex)
			{
				MessageBoxEx.Show(this, ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
			}
		}

		/// <summary>
		/// Освобождает неуправляемые и управляемые ресурсы, используемые.
		/// </summary>
		/// <param name="disposing">истина, если управляемые ресурсы должны быть удалены.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Создает компоненты, присутствующие на форме.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DateTimeForm));
			this.buttonHelp = new NButton();
			this.buttonCancel = new NButton();
			this.nGroupBox2 = new NGroupBox();
			this.datePicker = new NDateTimePicker();
			this.timePicker = new NDateTimePicker();
			this.label1 = new Label();
			this.label2 = new Label();
			this.nButton1 = new NButton();
			this.nButton2 = new NButton();
			this.timer = new Timer(this.components);
			this.checkSynchronize = new NCheckBox();
			this.nGroupBox1 = new NGroupBox();
			this.nGroupBox3 = new NGroupBox();
			this.textCorrection = new NTextBox();
			this.label4 = new Label();
			this.label3 = new Label();
			this.nButton3 = new NButton();
			this.nGroupBox1.SuspendLayout();
			this.nGroupBox3.SuspendLayout();
			this.SuspendLayout();

			// buttonHelp
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.UseVisualStyleBackColor = false;

			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = false;

			// nGroupBox2
			resources.ApplyResources(this.nGroupBox2, "nGroupBox2");
			this.nGroupBox2.Name = "nGroupBox2";
			this.nGroupBox2.TabStop = false;

			// datePicker
			this.datePicker.BackColor = Color.FromArgb(245, 245, 245);
			this.datePicker.CalendarForeColor = Color.FromArgb(0, 0, 0);
			this.datePicker.CalendarMonthBackground = Color.FromArgb(235, 235, 235);
			this.datePicker.CalendarTitleBackColor = Color.FromArgb(76, 76, 76);
			this.datePicker.CalendarTitleForeColor = Color.FromArgb(242, 242, 242);
			this.datePicker.CalendarTrailingForeColor = Color.FromArgb(153, 153, 153);
			this.datePicker.Cursor = Cursors.Default;
			this.datePicker.ForeColor = Color.FromArgb(0, 0, 0);
			this.datePicker.Format = DateTimePickerFormat.Short;
			resources.ApplyResources(this.datePicker, "datePicker");
			this.datePicker.Name = "datePicker";
			this.datePicker.Value = new DateTime(2002, 12, 31, 0, 0, 0, 0);

			// timePicker
			this.timePicker.BackColor = Color.FromArgb(245, 245, 245);
			this.timePicker.CalendarForeColor = Color.FromArgb(0, 0, 0);
			this.timePicker.CalendarMonthBackground = Color.FromArgb(235, 235, 235);
			this.timePicker.CalendarTitleBackColor = Color.FromArgb(76, 76, 76);
			this.timePicker.CalendarTitleForeColor = Color.FromArgb(242, 242, 242);
			this.timePicker.CalendarTrailingForeColor = Color.FromArgb(153, 153, 153);
			this.timePicker.Cursor = Cursors.Default;
			resources.ApplyResources(this.timePicker, "timePicker");
			this.timePicker.ForeColor = Color.FromArgb(0, 0, 0);
			this.timePicker.Format = DateTimePickerFormat.Custom;
			this.timePicker.Name = "timePicker";
			this.timePicker.ShowUpDown = true;

			// label1
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";

			// label2
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";

			// nButton1
			resources.ApplyResources(this.nButton1, "nButton1");
			this.nButton1.Name = "nButton1";
			this.nButton1.UseVisualStyleBackColor = false;
			this.nButton1.Click += new EventHandler(this.OnReadTime);

			// nButton2
			resources.ApplyResources(this.nButton2, "nButton2");
			this.nButton2.Name = "nButton2";
			this.nButton2.UseVisualStyleBackColor = false;
			this.nButton2.Click += new EventHandler(this.OnWriteTime);

			// timer
			this.timer.Interval = 1000;
			this.timer.Tick += new EventHandler(this.OnTimer);

			// checkSynchronize
			resources.ApplyResources(this.checkSynchronize, "checkSynchronize");
			this.checkSynchronize.ButtonProperties.BorderOffset = 2;
			this.checkSynchronize.Name = "checkSynchronize";
			this.checkSynchronize.Click += new EventHandler(this.OnCLickCheckSynchronize);

			// nGroupBox1
			this.nGroupBox1.Controls.Add(this.timePicker);
			this.nGroupBox1.Controls.Add(this.checkSynchronize);
			this.nGroupBox1.Controls.Add(this.datePicker);
			this.nGroupBox1.Controls.Add(this.nButton2);
			this.nGroupBox1.Controls.Add(this.nButton1);
			this.nGroupBox1.Controls.Add(this.label1);
			this.nGroupBox1.Controls.Add(this.label2);
			resources.ApplyResources(this.nGroupBox1, "nGroupBox1");
			this.nGroupBox1.Name = "nGroupBox1";
			this.nGroupBox1.Style = GroupBoxStyle.Default;
			this.nGroupBox1.TabStop = false;

			// nGroupBox3
			this.nGroupBox3.Controls.Add(this.textCorrection);
			this.nGroupBox3.Controls.Add(this.label4);
			this.nGroupBox3.Controls.Add(this.label3);
			this.nGroupBox3.Controls.Add(this.nButton3);
			resources.ApplyResources(this.nGroupBox3, "nGroupBox3");
			this.nGroupBox3.Name = "nGroupBox3";
			this.nGroupBox3.Style = GroupBoxStyle.Default;
			this.nGroupBox3.TabStop = false;

			// textCorrection
			resources.ApplyResources(this.textCorrection, "textCorrection");
			this.textCorrection.Name = "textCorrection";

			// label4
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";

			// label3
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";

			// nButton3
			resources.ApplyResources(this.nButton3, "nButton3");
			this.nButton3.Name = "nButton3";
			this.nButton3.UseVisualStyleBackColor = false;
			this.nButton3.Click += new EventHandler(this.OnWriteCorrection);

			// DateTimeForm
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.nGroupBox3);
			this.Controls.Add(this.nGroupBox1);
			this.Controls.Add(this.nGroupBox2);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonHelp);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DateTimeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new FormClosedEventHandler(this.OnFormClosed);
			this.nGroupBox1.ResumeLayout(false);
			this.nGroupBox1.PerformLayout();
			this.nGroupBox3.ResumeLayout(false);
			this.nGroupBox3.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
