/*
 * Saves an edited macro and pushes the saved copy into every macro element that uses it across all
 * open diagrams. For each drawing view of the macro, it writes the macro to a TemplateStream and
 * reloads each matching ElementMacro from that stream. Then it marks the project as modified,
 * clears the macro's own modified flag and reports the new stream to the view. Four exception
 * types are shown to the user and turn the result into false; a failed save throws
 * SerializationException, which is not caught here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Filters;
using Nevron.Serialization;
using Nevron.UI.WinForm.Controls;

using ProgramRelayFBD.Collections;
using ProgramRelayFBD.BlockScheme;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Developer;
using ProgramRelayFBD.Enums;

using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using System.Windows.Forms;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using System.ComponentModel.Composition.Hosting;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD
{
    internal sealed class MacroSerializator : ISerializator
    {
        private readonly SerializationPresenter _presenter;

        internal MacroSerializator(SerializationPresenter presenter)
        {
            _presenter = presenter;
        }

        /// <inheritdoc />
        public bool Serialize(NDrawingDocument document)
        {
            // The document is expected to be a Macro; an unmodified macro counts as saved without
            // any work.
            var doc = document as Macro;

            if (!doc.IsModified)
                return true;

            using (var wait = new WaitCursor(_presenter.View.Window))
            {
                try
                {
                    foreach (var v in ((NDocument)document).Views.OfType<NDrawingView>())
                    {


                        // The stream is tagged with the macro's update id and is then shared by
                        // every element reloaded below.
                        var stream = new TemplateStream(doc.IdLastUpdating);
                        if (!doc.SaveMacro(stream, false))
                            throw new SerializationException(String.Format(Resources.MacroNotSaved, doc.DocumentName));

                        // The selection is stored and cleared before elements are replaced, then
                        // restored at the end of the loop.
                        var selected = v.Selection.Nodes;
                        v.Selection.DeselectAll();

                        foreach (var f in _presenter.View.GetAllOpenDocuments())
                        {
                            var view = FormPresenter.GetMainView(f) as DrawingView;
                            if (view != null)
                            {
                                var diagram = (DrawingDocument)view.Document;
                                foreach (var next in diagram.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(ElementMacro))))
                                {

                                    var element = next as ElementMacro;
                                    // Walks the macro elements under each top-level ElementMacro
                                    // and picks only those whose UniqueIdMacro matches the saved
                                    // macro's UniqueId.
                                    foreach (var el in ElementMacro.GetAllElementMacro(element,
                                        (p) => p.UniqueIdMacro == doc.UniqueId))
                                    {

                                        var oldMacro = el.MacroDocument;

                                        el.Title = doc.DocumentName;
                                        // First() throws InvalidOperationException if the stream
                                        // yields no macro, which the matching catch turns into a
                                        // message and a false result.
                                        var newMacro = Macro.LoadAndInitializeMacroes(stream, el).ToList().First();
                                        el.MacroDocument = newMacro;
                                        el.InitializeConnectionToMacro();

                                        if (!newMacro.IdLastUpdating.Equals(oldMacro.IdLastUpdating))
                                        {
                                            // The element takes the update id of the saved macro,
                                            // so it is recognised as holding the latest edit.
                                            newMacro.IdLastUpdating = doc.IdLastUpdating;
                                        }

                                        // The old macro is disposed only after its IdLastUpdating
                                        // has been compared with the new one.
                                        oldMacro.Dispose();

                                        // Flags the diagram's view so its simulator is reset,
                                        // because the element's macro contents were replaced.
                                        view.IsNeedResetSimulator = true;

                                    }
                                }
                            }
                        }

                        var projectDoc = _presenter.View.GetProjectDocument();
                        // The project is marked modified before the macro's own flag is cleared,
                        // so the change is kept at project level.
                        projectDoc.IsModified = true;
                        doc.IsModified = false;

                        _presenter.View.ChangedListMacroes(doc.UniqueId, stream);

                        v.Selection.SingleSelect(selected);
                    }

                    return true;

                }
                catch (RecursionInfiniteException rex)
                {
                    MessageBoxEx.Show(_presenter.View.Window, rex.Message,
                        Brand.Current.AppTitle, MessageBoxButtons.OK,
                        Nevron.UI.WinForm.NSystemImages.Exclamation);
                }
                catch (ArgumentException aex)
                {
                    MessageBoxEx.Show(_presenter.View.Window, aex.Message,
                        Brand.Current.AppTitle, MessageBoxButtons.OK,
                        Nevron.UI.WinForm.NSystemImages.Exclamation);
                }
                catch (InvalidOperationException ioex)
                {
                    MessageBoxEx.Show(_presenter.View.Window, ioex.Message,
                        Brand.Current.AppTitle, MessageBoxButtons.OK,
                        Nevron.UI.WinForm.NSystemImages.Exclamation);
                }
                catch (KeyNotFoundException knfex)
                {
                    MessageBoxEx.Show(_presenter.View.Window, knfex.Message,
                        Brand.Current.AppTitle, MessageBoxButtons.OK,
                        Nevron.UI.WinForm.NSystemImages.Exclamation);
                }
                
            }

            // Reached only after one of the caught exceptions has been shown to the user.
            return false;
        }


    }
}
