/*
 * Stores and reads a DrawingDataObject on the Windows Forms clipboard under a custom format name
 * taken from shared resources. These clipboard calls need an STA thread.
 */
using System;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Properties;
using Clipboard = System.Windows.Forms.Clipboard;
using JalmenexResources = Jalmenex.ExternalInterfaces.Properties.Resources;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
  public class ClipboardTool : IClipboardTool
  {
    /// <inheritdoc />
    public void SetDataToClipboard(DrawingDataObject dataObject)
    {
      Clipboard.SetData(JalmenexResources.DrawingDataObject, dataObject);
    }

    /// <inheritdoc />
    public DrawingDataObject GetDataFromClipboard()
    {
      // A missing format and data that is not a DrawingDataObject both raise
      // InvalidOperationException, but with different messages. When GetData returns null, the
      // second case applies.
      if (!ContainsData())
        throw new InvalidOperationException(Resources.String605);

      var dataObject = Clipboard.GetData(JalmenexResources.DrawingDataObject) as DrawingDataObject;
      if (dataObject == null)
        throw new InvalidOperationException(String.Format(Resources.NullPasteObject, Brand.Current.AppTitle));

      return dataObject;
    }

    /// <inheritdoc />
    public void Clear()
    {
      // Empties the whole clipboard, not only this format.
      Clipboard.Clear();
    }

    /// <inheritdoc />
    public bool ContainsData()
    {
      return Clipboard.ContainsData(JalmenexResources.DrawingDataObject);
    }
  }
}
