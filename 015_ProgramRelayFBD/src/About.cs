/*
 * Shows a fixed, topmost about dialog. On load it fills its labels from the application's product
 * name, company and version, and reads an embedded 48x48 icon. The icon is drawn at each paint and
 * released in Dispose.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Reflection;
using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
	public class About : NForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label m_ProductName;
		private System.Windows.Forms.Label m_CopyRight;
		private System.Windows.Forms.Label m_VersionProduct;
		private Nevron.UI.WinForm.Controls.NButton nButton1;
		/// <summary>
		/// Stays null when the embedded resource is missing, and OnPaint then draws nothing.
		/// </summary>
		private Icon icon;
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if (icon != null)
				{
					icon.Dispose();
					icon = null;
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
			this.m_ProductName = new System.Windows.Forms.Label();
			this.m_CopyRight = new System.Windows.Forms.Label();
			this.m_VersionProduct = new System.Windows.Forms.Label();
			this.nButton1 = new Nevron.UI.WinForm.Controls.NButton();
			this.SuspendLayout();
			// 
			// m_ProductName
			// 
			resources.ApplyResources(this.m_ProductName, "m_ProductName");
			this.m_ProductName.Name = "m_ProductName";
			// 
			// m_CopyRight
			// 
			resources.ApplyResources(this.m_CopyRight, "m_CopyRight");
			this.m_CopyRight.Name = "m_CopyRight";
			// 
			// m_VersionProduct
			// 
			resources.ApplyResources(this.m_VersionProduct, "m_VersionProduct");
			this.m_VersionProduct.Name = "m_VersionProduct";
			// 
			// nButton1
			// 
			this.nButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.nButton1, "nButton1");
			this.nButton1.Name = "nButton1";
			this.nButton1.Palette.Scheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Black;
			this.nButton1.UseVisualStyleBackColor = false;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.nButton1);
			this.Controls.Add(this.m_VersionProduct);
			this.Controls.Add(this.m_CopyRight);
			this.Controls.Add(this.m_ProductName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Load += new System.EventHandler(this.OnLoad);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public About()
		{
			InitializeComponent();
		}
		
		
		private void OnLoad(object sender, System.EventArgs e)
		{
			using( Stream logform = this.GetType().Assembly.GetManifestResourceStream("ProgramRelayFBD.sova.ico") )
			{
				if( logform != null )
				{
					icon = new Icon(logform,new Size(48, 48));
				}
			}
			m_ProductName.Text = "\"" + Application.ProductName + "\"";
			m_CopyRight.Text = Application.CompanyName;
			string[] version = Application.ProductVersion.Split('.');
			m_VersionProduct.Text = string.Format("Версия {0}.{1} build {2} beta", version[0],version[1],version[3]);
		}

		private void OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if( icon != null )
			{
				e.Graphics.DrawIcon(icon,10,10);
			}			
		}
	}	
}
