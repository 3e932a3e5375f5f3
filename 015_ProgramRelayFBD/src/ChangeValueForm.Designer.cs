namespace ProgramRelayFBD
{
    partial class ChangeValueForm
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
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
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeValueForm));
            nButton1 = new Nevron.UI.WinForm.Controls.NButton();
            nButton2 = new Nevron.UI.WinForm.Controls.NButton();
            textValue = new Nevron.UI.WinForm.Controls.NTextBox();
            labelInput = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // nButton1
            // 
            nButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(nButton1, "nButton1");
            nButton1.Name = "nButton1";
            nButton1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeWhite;
            nButton1.Palette.BlendStyle = Nevron.UI.BlendStyle.OfficeWhiteBlue;
            nButton1.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            nButton1.UseVisualStyleBackColor = false;
            // 
            // nButton2
            // 
            resources.ApplyResources(nButton2, "nButton2");
            nButton2.Name = "nButton2";
            nButton2.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeWhite;
            nButton2.Palette.BlendStyle = Nevron.UI.BlendStyle.OfficeWhiteBlue;
            nButton2.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            nButton2.UseVisualStyleBackColor = false;
            nButton2.Click += OnOK;
            // 
            // textValue
            // 
            resources.ApplyResources(textValue, "textValue");
            textValue.Name = "textValue";
            textValue.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeWhite;
            textValue.Palette.BlendStyle = Nevron.UI.BlendStyle.OfficeWhiteBlue;
            textValue.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            // 
            // labelInput
            // 
            resources.ApplyResources(labelInput, "labelInput");
            labelInput.Name = "labelInput";
            // 
            // ChangeValueForm
            // 
            AcceptButton = nButton2;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = nButton1;
            Controls.Add(labelInput);
            Controls.Add(textValue);
            Controls.Add(nButton2);
            Controls.Add(nButton1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ChangeValueForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }

        #endregion
        private Nevron.UI.WinForm.Controls.NButton nButton1;
        private Nevron.UI.WinForm.Controls.NButton nButton2;
        private Nevron.UI.WinForm.Controls.NTextBox textValue;
        private System.Windows.Forms.Label labelInput;
    }
}
