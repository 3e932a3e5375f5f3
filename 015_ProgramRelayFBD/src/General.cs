/*
 * Declares small shared types: an error severity enum, and an interface giving a container's dock
 * manager, document saving and an element-deletion event. It also declares an interface for
 * reporting an element with an error category, plus generic delegates for one and two arguments.
 */
namespace ProgramRelayFBD
{
    using Drawing;
    using Nevron.Diagram;
    using Nevron.Diagram.WinForm;
    using Nevron.GraphicsCore;
    using Nevron.UI;
    using Nevron.UI.WinForm.Controls;
    using Jalmenex.ProgrammableRelay;
    using Simulator;
    using System;
    using System.Drawing.Printing;
    using System.IO.Ports;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Windows.Forms;
    using System.Xml.XPath;

    #region Enumeration ClassError
    public enum ClassError
    {
        Critical = 0x00,
        Low      = 0x01,
    }
    #endregion

    #region Interface IMainContainer

    public interface IMainContainer
    {
        Nevron.UI.WinForm.Docking.NDockManager DockManager { get; }

        void SaveDocument(DrawingView view);
        event EventHandler DeletingElements;
    }
    #endregion

    #region Interface ICompiler
    internal interface ICompiler
    {
        void AddElementWithError(Element element, ClassError category);
    }
    #endregion

    #region Delegates
    /// <summary>
    /// Names declared in this namespace are found before those imported by using System. Func here
    /// therefore means these delegates, not System.Func.
    /// </summary>
    public delegate TResult Func<T, TResult>(T arg);
    public delegate TResult Func<TIn1, TIn2, TResult>(TIn1 in1, TIn2 in2);
    #endregion
}
