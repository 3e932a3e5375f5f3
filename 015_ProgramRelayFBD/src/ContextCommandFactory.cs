/*
 * Builds the context-menu commands for elements on the relay diagram. Copy, paste, delete,
 * edit-macro and properties commands are produced by calling CreateCommand on the main form's menu
 * items and are then relabelled. The other commands are new NCommands that carry their own Click
 * handlers. Those handlers catch their exceptions and show them as messages, so no failure leaves
 * the UI event. Most factories read Program.MainForm when they are called, so the main form must
 * exist first.
 */
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ComponentsLibrary;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.Constructor.Behaviours;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ModelAdapters;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.UserInterface;
using ProgramRelayFBD.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Serialization;
using ProgramRelayFBD.Properties;
using JalmenexCore;
using JalmenexCore.Controls;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Has no fields; every member is a static factory, so each menu build calls these again with
    /// the current selection and view.
    /// </summary>
    public sealed class ContextCommandFactory
    {
        internal static NCommand CreateCopyCommand()
        {
            var copyCommand = Program.MainForm.menuCopy.CreateCommand();

            copyCommand.Properties.Text = Resources.CopyString;
            // Starts a new group so copy is set apart from the entries before it in the menu.
            copyCommand.Properties.BeginGroup = true;

            return copyCommand;
        }

        internal static NCommand CreatePasteCommand()
        {
            var command = Program.MainForm.menuPaste.CreateCommand();

            command.Properties.Text = Resources.PasteString;

            return command;
        }

        internal static NCommand CreateDeleteCommand()
        {
            var deleteCommand = Program.MainForm.menuDeleteElement.CreateCommand();

            deleteCommand.Properties.Text = Resources.RemoveElementString;
            deleteCommand.Properties.BeginGroup = true;

            return deleteCommand;
        }

        /// <summary>
        /// The macros are fetched through the delegate when the command is clicked, not when the
        /// menu is built, so the edit sees the macros as they are at click time.
        /// </summary>
        internal static NCommand CreateEditMacroCommand(Func<IEnumerable<ElementMacro>> getMacroes)
        {
            // Checked here because otherwise a null delegate would only fail later, inside the
            // click handler.
            if (getMacroes == null)
            {
                throw new ArgumentNullException(nameof(getMacroes));
            }

            var mainForm = Program.MainForm;
            var editMacroCommand = mainForm.menuEditMacro.CreateCommand();

            editMacroCommand.Properties.Text = Resources.EditMacroString;

            editMacroCommand.Click += (sender, args) => mainForm.OnEditMacro(getMacroes.Invoke());

            return editMacroCommand;
        }

        internal static NCommand CreatePropertiesCommand()
        {
            var propertiesCommand = Program.MainForm.menuProperties.CreateCommand();

            propertiesCommand.Properties.Text = Resources.PropertiesString;

            return propertiesCommand;
        }

        /// <summary>
        /// Wraps an external command description: Title becomes the text and Description the
        /// tooltip.
        /// </summary>
        internal static NCommand GetCommandFromDescription(ICommandDescription commandDescription, IWin32Window owner)
        {
            var command = new NCommand(new NCommandProperties
            {
                Text = commandDescription.Title,
                TooltipText = commandDescription.Description
            });

            command.Click += (sender, args) =>
            {
                try
                {
                    commandDescription.Command.Execute();
                }
                catch (Exception ex)
                {
                    // A failing external command is sent to analytics and shown with its innermost
                    // exception message instead of leaving the click event.
                    AnalyticsFacade.Instance.SendExceptionInfo(ex);

                    MessageBoxEx.Show(owner,
                        ex.GetBaseException().Message,
                        Brand.Current.AppTitle,
                        MessageBoxButtons.OK,
                        JalmenexSystemImages.Exclamation);
                }
            };

            return command;
        }

        /// <summary>
        /// No Click handler is attached here, so the caller must wire up what adding to the watch
        /// list does.
        /// </summary>
        internal static NCommand CreateAddToWatchCommand()
        {
            return new NCommand(new NCommandProperties
            {
                Text = Resources.AddToWatchListString,
                ImageInfo =
                {
                    Image = Resources.Watch_24
                }
            });
        }

        /// <summary>
        /// Opens a macro picker on click and swaps elementMacro in the view's document for the
        /// chosen macro.
        /// </summary>
        public static NCommand CreateReplaceMacroCommand(ElementMacro elementMacro, NDrawingView view)
        {
            var replaceMacroCommand = new NCommand(new NCommandProperties
            {
                Text = Resources.ReplaceMacroElement,
                ImageInfo =
                {
                    Image = Resources.ReplaceImage_32,
                    DrawMode = ImageDrawMode.Stretch
                }
            });

            // The main form and library presenter are captured when the command is created. The
            // document is read only when the command is clicked.
            var mainForm = Program.MainForm;
            var libraryPresenter = mainForm.LibraryPresenter;

            replaceMacroCommand.Click += async (sender, args) =>
            {
                try
                {
                    // The cast assumes the view holds a DrawingDocument. An InvalidCastException
                    // is reported by the general catch below.
                    var activeDocument = (DrawingDocument)view.Document;
                    var macroSelectionPrsenter = new MacroSelectionPresenter(
                        new MacroLibraryGroupFactory(libraryPresenter),
                        activeDocument);
                    using (var form = new MacroSelectionForm(macroSelectionPrsenter))
                    {
                        if (form.ShowDialog(view) == DialogResult.OK)
                        {
                            // First throws if the chosen component has no ElementMacro node. That
                            // InvalidOperationException ends up in the general catch and is shown
                            // as a replace error.
                            var macro =
                                (ElementMacro)macroSelectionPrsenter.SelectedComponent.Nodes.OfType<ElementMacro>()
                                .First();

                            await activeDocument.ReplaceMacroElement(elementMacro, macro,
                                mainForm.InitializeElementService).WithAggregatedExceptions();
                        }
                    }
                }
                catch (AggregateException ex)
                {
                    // Flatten unwraps nested AggregateExceptions and GetBaseException takes the
                    // innermost cause. The message embeds its full ToString text, stack trace
                    // included, converted to HTML.
                    var baseException = ex.Flatten().GetBaseException();
                    var message = $"{Resources.ReplaceMacroError}\r\n\r\n{baseException}".ToHtml();
                    mainForm.Presenter.ShowMessage(message, MessageBoxButtons.OK, JalmenexSystemImages.Error, mainForm);
                }
                catch (Exception ex)
                {
                    var message = $"{Resources.ReplaceMacroError}\r\n\r\n{ex}".ToHtml();
                    mainForm.Presenter.ShowMessage(message, MessageBoxButtons.OK, JalmenexSystemImages.Error, mainForm);
                }
            };

            return replaceMacroCommand;
        }

        /// <summary>
        /// Same replacement as CreateReplaceMacroCommand, but the new macro comes from the library
        /// by macroId with no dialog. A non-null commandName overrides the default text.
        /// </summary>
        public static NCommand CreateUpdateMacroCommand(ElementMacro elementMacro, Guid macroId, string commandName = null)
        {
            var updateMacroCommand = new NCommand(new NCommandProperties
            {
                Text = commandName ?? Resources.UpdateMacroElement,
                ImageInfo =
                {
                    Image = Resources.ReplaceImage_32,
                    DrawMode = ImageDrawMode.Stretch
                }
            });

            var mainForm = Program.MainForm;

            // The active document is captured at creation time, so the replacement goes to this
            // document even if another one becomes active before the click.
            var activeDoc = mainForm.GetActiveDocument<DrawingDocument>();

            // Every exception from this async handler, including one from creating or initialising
            // the macro, is caught and reported here.
            updateMacroCommand.Click += async (sender, args) =>
            {
                try
                {
                    // The macro is created and initialised before the replacement; both steps sit
                    // inside the try, so their failures are reported the same way.
                    var macro = ElementMacro.Create(mainForm.LibraryPresenter.GetMacroInstance(macroId));
                    macro.Inizialize();
                    await activeDoc.ReplaceMacroElement(elementMacro, macro,
                        mainForm.InitializeElementService).WithAggregatedExceptions();
                }
                catch (AggregateException ex)
                {
                    var baseException = ex.Flatten().GetBaseException();
                    var message = $"{Resources.ReplaceMacroError}\r\n\r\n{baseException}".ToHtml();
                    mainForm.Presenter.ShowMessage(message, MessageBoxButtons.OK, JalmenexSystemImages.Error, mainForm);
                }
                catch (Exception ex)
                {
                    var message = $"{Resources.ReplaceMacroError}\r\n\r\n{ex}".ToHtml();
                    mainForm.Presenter.ShowMessage(message, MessageBoxButtons.OK, JalmenexSystemImages.Error, mainForm);
                }
            };

            return updateMacroCommand;
        }

        /// <summary>
        /// Offers to turn the selected nodes into a new library macro.
        /// </summary>
        public static NCommand CreateMacroFromSelectionCommand(IEnumerable<INNode> nodes, NDrawingView view, IFormView form)
        {
            #region -- Service init --


            // The service, block types and insertable nodes are computed eagerly, when the menu is
            // built. The enabled state and the later click therefore use the same snapshot of the
            // selection.
            var libGroup = form.LibraryPresenter.GetMacroGroup();
            var service = new MacroService(view, form.SerializationPresenter,
                libGroup.Document, form.Presenter.GetMacroTarget().GetDeviceDescription(),
                form.InitializeElementService);

            // Materialised once so the same block-type list is used for filtering and for
            // creation.
            var blockTypes = service.GetMacroBlockTypes().ToList();
            var insertableNodes = service.GetInsertableNodes(nodes, blockTypes);

            #endregion

            // Enabled only when at least one selected node can go into a macro. A selection with
            // none gives a greyed-out entry.
            var command = new NCommand(new NCommandProperties
            {
                Text = Resources.MacroFromSelectionText,
                ImageInfo =
                {
                    Image = Resources.Macro_16,
                    DrawMode = ImageDrawMode.Stretch
                },
                BeginGroup = true
            })
            { Enabled = insertableNodes.Count > 0 };

            command.Click += async (sender, args) =>
            {
                // A fresh progress view model and form are made on each click. Cancel is disabled
                // because nothing passed to the creation call could stop it.
                var viewModel = new ProgressViewModel();
                var progressForm = new ProgressForm(viewModel)
                {
                    IsCancelButtonEnabled = false,
                    Text = Resources.MacroCreation
                };
                // The outer finally closes the progress form after success and also after an error
                // message has been shown. The message appears while the progress form is still
                // open.
                try
                {
                    try
                    {
                        // The unique name is taken before the progress form appears. A failure
                        // here is reported before anything is shown.
                        var macroName = form.LibraryPresenter.GetUniqueMacroName();
                        progressForm.Show((IWin32Window)form.Window);
                        // Forces an immediate repaint so the progress form is drawn before the
                        // handler yields at the await.
                        progressForm.Update();
                        await service.CreateMacroFromSelectionAsync(insertableNodes, blockTypes, viewModel, macroName)
                            .WithAggregatedExceptions();
                    }
                    catch (AggregateException ex)
                    {
                        var errorMessage = ex.Flatten().GetBaseException().Message;
                        // The OK/Cancel result is not read; both buttons just dismiss the message.
                        form.Presenter.ShowMessage(errorMessage, MessageBoxButtons.OKCancel, JalmenexSystemImages.Error);
                    }
                    catch (Exception ex)
                    {
                        var errorMessage = ex.Message;
                        form.Presenter.ShowMessage(errorMessage, MessageBoxButtons.OKCancel, JalmenexSystemImages.Error);
                    }
                }
                finally
                {
                    progressForm.Close();
                }
            };

            return command;
        }

        /// <summary>
        /// Builds a parent "show references" command with one child per reference. Each child's
        /// text is the reference's path.
        /// </summary>
        internal static NCommand CreateScrollToVariableReferencesCommand(NDrawingView view,
            IEnumerable<VariableReferenceFromDocument> references)
        {
            // The references are enumerated once into a list, so the emptiness check and the child
            // commands see the same items.
            var result = references.ToList();

            if (!result.Any())
            {
                // An empty sequence is rejected, so the returned command always has at least one
                // child; the exception message is just the parameter name.
                throw new InvalidOperationException(nameof(references));
            }

            var commands = result.Select(r =>
            {
                var command = new NCommand(new NCommandProperties
                {
                    Text = r.GetPath()
                });

                command.Click += (s, a) =>
                {
                    // The search service is looked up on each click from the view's current
                    // document. Earlier results are cleared before searching by the element's
                    // unique id.
                    var searchService = (SearchService)view.Document.GetServiceOfType(typeof(SearchService));
                    searchService.ClearResults();
                    searchService.FindElementById(r.Element.UniqueId);
                };

                return command;
            }).ToArray();

            var showReferencesCommand = new NCommand(new NCommandProperties
            {
                BeginGroup = true,
                Text = Resources.ShowReferences,
            });

            showReferencesCommand.Commands.AddRange(commands);

            return showReferencesCommand;
        }
    }
}
