using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProgramRelayFBD;

/// <summary>
/// Контрол, отображающий гифку на экран.
/// </summary>
public class GifImage: UserControl, System.ComponentModel.ISupportInitialize
{
    /// <summary>
    /// Image to animate.
    /// </summary>
    private Image image = null;
    /// <summary>
    /// Whether image is being animated.
    /// </summary>
    private bool currentlyAnimating = false;

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Создаёт новый контрол. 
    /// </summary>
    public GifImage()
    {
        InitializeComponent();

        Disposed += (a, b) => OnDisposed();
        SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
    }

    #region IContainer
    public GifImage(System.ComponentModel.IContainer container) : this()
    {
        container.Add(this);
    }
    #endregion


    /// <summary>
    /// Sets the animation image.
    /// </summary>
    /// <param name="image">Image to animate.  Must contain frames.</param>
    /// <exception cref="ArgumentException"><paramref name="image"/> has no time frames.</exception>
    public void SetAnimationImage(Image image)
    {
        if(!ImageAnimator.CanAnimate(image))
        {
            throw new ArgumentException(Properties.Resources.ImageDoesNotHaveTimeFrames);
        }
        this.image = image.Clone() as Image;
    }
    /// <summary>
    /// Starts image animation.
    /// </summary>
    public void StartAnimation()
    {
        if(!currentlyAnimating)
        {
            ImageAnimator.Animate(image, this.OnFrameChanged);
            currentlyAnimating = true;
        }
    }
    /// <summary>
    /// Stops animation.
    /// </summary>
    public void StopAnimation()
    {
        if(currentlyAnimating)
        {
            ImageAnimator.StopAnimate(image, this.OnFrameChanged);
            currentlyAnimating = false;
            Invalidate();
        }
    }
    /// <summary>
    /// Called when a new frame needs to be displayed.
    /// </summary>
    private void OnFrameChanged(object sender, EventArgs e)
    {
        Invalidate();
    }
    protected override void OnPaint(PaintEventArgs e)
    {
        if(currentlyAnimating)
        {
            ImageAnimator.UpdateFrames(image);
            e.Graphics.DrawImage(image, ClientRectangle);
        }
        else
        {
            if (Site?.DesignMode == true) BorderStyle = BorderStyle.FixedSingle;
            base.OnPaint(e);
        }
    }
    private void OnDisposed()
    {
        StopAnimation();
        image?.Dispose();
    }
    public void BeginInit()
    {   
    }
    public void EndInit()
    {
        BorderStyle = Site?.DesignMode == true ? BorderStyle.FixedSingle : BorderStyle.None;
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }   
    #region Component Designer generated code
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // GifImage
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = "GifImage";
        this.Size = new System.Drawing.Size(24, 24);
        this.ResumeLayout(false);

    }
    #endregion
}
