namespace ProgramRelayFBD.PresentationLayer
{
	partial class NotSettingsView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
		tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		label1 = new System.Windows.Forms.Label();
		tableLayoutPanel1.SuspendLayout();
		SuspendLayout();
		// 
		// tableLayoutPanel1
		// 
		tableLayoutPanel1.ColumnCount = 1;
		tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
		tableLayoutPanel1.Controls.Add(label1, 0, 0);
		tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
		tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
		tableLayoutPanel1.Name = "tableLayoutPanel1";
		tableLayoutPanel1.RowCount = 1;
		tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
		tableLayoutPanel1.Size = new System.Drawing.Size(317, 181);
		tableLayoutPanel1.TabIndex = 0;
		// 
		// label1
		// 
		label1.AutoSize = true;
		label1.Dock = System.Windows.Forms.DockStyle.Fill;
		label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 204);
		label1.ForeColor = System.Drawing.Color.Gray;
		label1.Location = new System.Drawing.Point(3, 0);
		label1.Name = "label1";
		label1.Size = new System.Drawing.Size(311, 181);
		label1.TabIndex = 0;
		label1.Text = ProgramRelayFBD.Properties.Resources.NoSettings;
		label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// 
		// UserControl1
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		Controls.Add(tableLayoutPanel1);
		Name = "UserControl1";
		Size = new System.Drawing.Size(317, 181);
		tableLayoutPanel1.ResumeLayout(false);
		tableLayoutPanel1.PerformLayout();
		ResumeLayout(false);
	}
		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label label1;
	}
}
