using System.Drawing;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineResources;

partial class VisualizationStyleDetailsView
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
        if (disposing && components != null)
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
    private void InitializeComponent()
    {
        tableLayoutPanel1 = new TableLayoutPanel();
        descriptionLabel = new Label();
        versionLabel = new Label();
        modificationDateLabel = new Label();
        groupLabel = new Label();
        creationDateLabel = new Label();
        authorLabel = new Label();
        styleImagePictureBox = new PictureBox();
        nameLabel = new Label();
        tableLayoutPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)styleImagePictureBox).BeginInit();
        SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        tableLayoutPanel1.AutoSize = true;
        tableLayoutPanel1.ColumnCount = 3;
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.Controls.Add(versionLabel, 0, 5);
        tableLayoutPanel1.Controls.Add(modificationDateLabel, 0, 4);
        tableLayoutPanel1.Controls.Add(groupLabel, 1, 4);
        tableLayoutPanel1.Controls.Add(creationDateLabel, 0, 3);
        tableLayoutPanel1.Controls.Add(authorLabel, 1, 3);
        tableLayoutPanel1.Controls.Add(styleImagePictureBox, 0, 2);
        tableLayoutPanel1.Controls.Add(descriptionLabel, 0, 1);
        tableLayoutPanel1.Controls.Add(nameLabel, 0, 0);
        tableLayoutPanel1.Dock = DockStyle.Fill;
        tableLayoutPanel1.Location = new Point(0, 0);
        tableLayoutPanel1.Margin = new Padding(4, 4, 4, 4);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        tableLayoutPanel1.RowCount = 7;
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 17F));
        tableLayoutPanel1.Size = new Size(563, 200);
        tableLayoutPanel1.TabIndex = 1;
        // 
        // versionLabel
        // 
        versionLabel.AutoSize = true;
        tableLayoutPanel1.SetColumnSpan(versionLabel, 2);
        versionLabel.Dock = DockStyle.Fill;
        versionLabel.Location = new Point(192, 155);
        versionLabel.Margin = new Padding(11, 6, 11, 2);
        versionLabel.Name = "versionLabel";
        versionLabel.Size = new Size(95, 24);
        versionLabel.TabIndex = 9;
        versionLabel.TextAlign = ContentAlignment.TopLeft;
        // 
        // modificationDateLabel
        // 
        modificationDateLabel.AutoSize = true;
        modificationDateLabel.Dock = DockStyle.Fill;
        modificationDateLabel.Location = new Point(192, 127);
        modificationDateLabel.Margin = new Padding(11, 2, 11, 2);
        modificationDateLabel.Name = "modificationDateLabel";
        modificationDateLabel.Size = new Size(95, 24);
        modificationDateLabel.TabIndex = 5;
        modificationDateLabel.Text = "Дата изменения";
        modificationDateLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // groupLabel
        // 
        groupLabel.AutoSize = true;
        groupLabel.Dock = DockStyle.Fill;
        groupLabel.Location = new Point(309, 127);
        groupLabel.Margin = new Padding(11, 2, 11, 2);
        groupLabel.Name = "groupLabel";
        groupLabel.Size = new Size(243, 24);
        groupLabel.TabIndex = 4;
        groupLabel.Text = "Группа";
        groupLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // creationDateLabel
        // 
        creationDateLabel.AutoSize = true;
        creationDateLabel.Dock = DockStyle.Fill;
        creationDateLabel.Location = new Point(192, 99);
        creationDateLabel.Margin = new Padding(11, 2, 11, 2);
        creationDateLabel.Name = "creationDateLabel";
        creationDateLabel.Size = new Size(95, 24);
        creationDateLabel.TabIndex = 3;
        creationDateLabel.Text = "Дата создания";
        creationDateLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // authorLabel
        // 
        authorLabel.AutoSize = true;
        authorLabel.Dock = DockStyle.Fill;
        authorLabel.Location = new Point(309, 99);
        authorLabel.Margin = new Padding(11, 2, 11, 2);
        authorLabel.Name = "authorLabel";
        authorLabel.Size = new Size(243, 24);
        authorLabel.TabIndex = 2;
        authorLabel.Text = "Автор";
        authorLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // styleImagePictureBox
        // 
        styleImagePictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        styleImagePictureBox.Location = new Point(11, 54);
        styleImagePictureBox.Margin = new Padding(11, 6, 6, 6);
        styleImagePictureBox.MinimumSize = new Size(150, 148);
        styleImagePictureBox.Name = "styleImagePictureBox";
        tableLayoutPanel1.SetColumnSpan(styleImagePictureBox, 3);
        styleImagePictureBox.Size = new Size(164, 139);
        styleImagePictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
        styleImagePictureBox.TabIndex = 7;
        styleImagePictureBox.TabStop = false;
        // 
        // descriptionLabel
        // 
        descriptionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        descriptionLabel.AutoSize = true;
        tableLayoutPanel1.SetColumnSpan(descriptionLabel, 3);
        descriptionLabel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point);
        descriptionLabel.Location = new Point(6, 38);
        descriptionLabel.Margin = new Padding(6, 0, 6, 11);
        descriptionLabel.Name = "descriptionLabel";
        descriptionLabel.Size = new Size(551, 15);
        descriptionLabel.TabIndex = 10;
        descriptionLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // nameLabel
        // 
        nameLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        nameLabel.AutoSize = true;
        tableLayoutPanel1.SetColumnSpan(nameLabel, 3);
        nameLabel.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Point);
        nameLabel.ImageAlign = ContentAlignment.MiddleLeft;
        nameLabel.Location = new Point(6, 11);
        nameLabel.Margin = new Padding(6, 11, 6, 11);
        nameLabel.Name = "nameLabel";
        nameLabel.Size = new Size(551, 26);
        nameLabel.TabIndex = 8;
        nameLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // VisualizationStyleDetailsView
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        Controls.Add(tableLayoutPanel1);
        Margin = new Padding(4, 4, 4, 4);
        Name = "VisualizationStyleDetailsView";
        Size = new Size(563, 200);
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)styleImagePictureBox).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label modificationDateLabel;
    private System.Windows.Forms.Label creationDateLabel;
    private System.Windows.Forms.Label groupLabel;
    private System.Windows.Forms.Label authorLabel;
    private System.Windows.Forms.PictureBox styleImagePictureBox;
    private System.Windows.Forms.Label nameLabel;
    private System.Windows.Forms.Label descriptionLabel;
    private System.Windows.Forms.Label versionLabel;
}
