/*
 * Builds the context-menu and toolbar commands for the scheme editor. Each factory method creates
 * a Nevron NCommand or NCommandContext, sets its text, image and shortcut, and wires its Click or
 * Executed handler to the main form, the main view's presenter, or a caller-supplied callback. The
 * copy, paste, delete, edit-macro and properties commands are created from the main form's menu
 * items and only relabelled here. The others are built from scratch. The asynchronous macro and ST
 * update handlers await document operations and turn any failure into an error message, so no
 * exception leaves an async void handler unobserved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    /// <summary>
    /// Implements the context-menu factory over one main view, which supplies the library
    /// presenter, the scheme presenter, the active view and the owner window used by the handlers
    /// below.
    /// </summary>
    public sealed class ContextCommandFactory : IContextMenuCommandFactory
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards, so handlers can dereference it
        /// without checks.
        /// </summary>
        private readonly IFormView _mainView;

        public ContextCommandFactory(IFormView mainView)
        {
            // Fails fast at construction rather than later inside a click handler.
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
        }

        public NCommand CreateCopyCommand()
        {
            // The command is derived from the main form's copy menu item. Only its caption is
            // replaced with the localized resource string.
            NCommand copyCommand = Program.MainForm.menuCopy.CreateCommand();
            copyCommand.Properties.Text = ProgramRelayFBD.Properties.Resources.CopyString;
            // BeginGroup draws a separator above this item, so copy starts a new group in the
            // menu.
            copyCommand.Properties.BeginGroup = true;

            return copyCommand;
        }

        /// <summary>
        /// Same pattern as copy, but paste continues the copy group because BeginGroup is left
        /// unset.
        /// </summary>
        public NCommand CreatePasteCommand()
        {
            NCommand pasteCommand = Program.MainForm.menuPaste.CreateCommand();
            pasteCommand.Properties.Text = ProgramRelayFBD.Properties.Resources.PasteString;

            return pasteCommand;
        }

        public NCommand CreateDeleteCommand()
        {
            // Delete starts its own group, separating it visually from copy and paste.
            NCommand deleteCommand = Program.MainForm.menuDeleteElement.CreateCommand();
            deleteCommand.Properties.Text = ProgramRelayFBD.Properties.Resources.Remove;
            deleteCommand.Properties.BeginGroup = true;

            return deleteCommand;
        }

        public NCommand CreateEditMacroCommand(Func<IEnumerable<ElementMacro>> getMacroes)
        {
            // The delegate is checked when the command is built, because it is only called later,
            // at click time.
            if (getMacroes == null) throw new ArgumentNullException(nameof(getMacroes));
            
            var mainForm = Program.MainForm;
            var editCommand = mainForm.menuEditMacro.CreateCommand();
            editCommand.Properties.Text = Resources.Edit;
            // getMacroes runs on every click, so the edit action receives the macros current at
            // that moment rather than those at menu creation.
            editCommand.Click += (_, _) => mainForm.OnEditMacro(getMacroes());
            return editCommand;
        }

        public NCommand CreatePropertiesCommand()
        {
            NCommand propertiesCommand = Program.MainForm.menuProperties.CreateCommand();
            propertiesCommand.Properties.Text = ProgramRelayFBD.Properties.Resources.PropertiesString;

            return propertiesCommand;
        }

        /// <summary>
        /// Wraps a plugin-style command description. Title becomes the caption, Description becomes
        /// the tooltip, and a click runs its Command. Every failure is shown to the user in a
        /// message box owned by owner.
        /// </summary>
        internal static NCommand GetCommandFromDescription(ICommandDescription commandDescription, IWin32Window owner)
        {
            var command = new NCommand(new NCommandProperties
            {
                Text = commandDescription.Title,
                TooltipText = commandDescription.Description
            });
            command.Click += (_, _) =>
            {
                try
                {
                    commandDescription.Command.Execute();
                }
                catch (Exception exception)
                {
                    // A cancellation is still displayed, but it is not reported to analytics.
                    if (exception is not OperationCanceledException)
                    {
                        AnalyticsFacade.Instance.SendExceptionInfo(exception);
                    }
            
                    // GetBaseException shows the innermost cause. For example, an
                    // InvalidOperationException wrapped in a TargetInvocationException displays
                    // the inner message.
                    MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, owner);
                }
            };
            return command;
        }

        public NCommand CreateAddToWatchCommand()
        {
            // No Click handler is attached here, so this command does nothing until the caller
            // wires an action to it.
            return new NCommand(new NCommandProperties
            {
                Text = ProgramRelayFBD.Properties.Resources.AddToWatchListString,
                ImageInfo =
                {
                    Image = ProgramRelayFBD.Properties.Resources.Watch_24
                }
            });
        }

        /// <summary>
        /// Lets the user pick a macro from the library dialog and swap it in for elementMacro
        /// within drawingDocument.
        /// </summary>
        public NCommand CreateReplaceMacroCommand(ElementMacro elementMacro, DrawingDocument drawingDocument, IWin32Window owner)
        {
            // The library presenter is read when the menu is built, not when the item is clicked.
            var libraryPresenter = _mainView.LibraryPresenter;
            var replaceMacroCommand = new NCommand(new NCommandProperties
            {
                Text = ProgramRelayFBD.Properties.Resources.Replace,
                ImageInfo =
                {
                    Image = ProgramRelayFBD.Properties.Resources.Replace_16,
                    DrawMode = ImageDrawMode.Disabled
                }
            });
            // Both catch blocks below keep exceptions from escaping this async void handler.
            replaceMacroCommand.Click += async (sender, args) =>
            {
                try
                {
                    var model = new MacroSelectionPresenter(new MacroLibraryGroupFactory(libraryPresenter), drawingDocument);
                    // The using declaration disposes the dialog when the handler body ends,
                    // whether or not the user confirmed.
                    using var macroSelectionForm = new MacroSelectionForm(model);

                    if (macroSelectionForm.ShowDialog(owner) == DialogResult.OK)
                    {
                        // First throws InvalidOperationException if the chosen component holds no
                        // ElementMacro node. That exception lands in the general catch below.
                        var selectedMacro = model.SelectedComponent.Nodes.OfType<ElementMacro>().First();
                        await drawingDocument.ReplaceMacroElement(elementMacro, selectedMacro, _mainView.InitializeElementService)
                            .WithAggregatedExceptions();
                    }
                }
                catch (AggregateException aggregateException)
                {
                    // Flatten merges nested aggregates. With a single inner exception,
                    // GetBaseException then returns that root cause; with several, it returns the
                    // flattened aggregate itself.
                    var firstException = aggregateException.Flatten().GetBaseException();
                    // Appends the exception's full ToString text, message plus stack trace, after
                    // a blank line, then converts the whole text to HTML for the presenter's
                    // message box.
                    var errorText = $"{ProgramRelayFBD.Properties.Resources.ReplaceMacroError}" + "\r\n\r\n" + firstException;
                    var htmlErrorText = errorText.ToHtml();
                    // The main window is passed as the message owner here, whereas the update
                    // handler below omits the owner.
                    _mainView.Presenter.ShowMessage(htmlErrorText, MessageBoxButtons.OK, JalmenexSystemImages.Error, _mainView.Window);
                }
                catch (Exception exception)
                {
                    // This path catches everything else, including the First failure and dialog
                    // errors, and formats it the same way as the aggregate case.
                    var errorText = $"{ProgramRelayFBD.Properties.Resources.ReplaceMacroError}" + "\r\n\r\n" + exception;
                    var htmlErrorText = errorText.ToHtml();
                    _mainView.Presenter.ShowMessage(htmlErrorText, MessageBoxButtons.OK, JalmenexSystemImages.Error, _mainView.Window);
                }
            };

            return replaceMacroCommand;
        }

        /// <summary>
        /// Replaces elementMacro with a fresh instance of library macro macroId. When commandName
        /// is null, the caption falls back to the Update resource.
        /// </summary>
        public NCommand CreateUpdateMacroCommand(ElementMacro elementMacro, Guid macroId, string commandName = null)
        {
            // The active document is captured when the command is built. A later click still
            // targets this document even if the user has switched views.
            var activeDoc = (DrawingDocument)_mainView.GetActiveView().Document;
            var updateMacroCommand = new NCommand(new NCommandProperties
            {
                Text = commandName ?? ProgramRelayFBD.Properties.Resources.Update,
                ImageInfo =
                {
                    Image = ProgramRelayFBD.Properties.Resources.Update_16,
                    DrawMode = ImageDrawMode.Disabled
                }
            });
            // Every exception from this async void handler is caught here, including one thrown
            // synchronously by CreateElementMacro.
            updateMacroCommand.Click += async (sender, args) =>
            {
                try
                {
                    // A new macro instance is created from the library at click time, so it
                    // reflects the library contents at that moment.
                    var selectedMacro = _mainView.LibraryPresenter.CreateElementMacro(macroId);
                    await activeDoc.ReplaceMacroElement(elementMacro, selectedMacro, _mainView.InitializeElementService)
                        .WithAggregatedExceptions();
                }
                catch (AggregateException aggregateException)
                {
                    var firstException = aggregateException.Flatten().GetBaseException();
                    var errorText = $"{ProgramRelayFBD.Properties.Resources.ReplaceMacroError}" + "\r\n\r\n" + firstException;
                    var htmlErrorText = errorText.ToHtml();
                    // Reports through the presenter without an explicit owner window.
                    _mainView.Presenter.ShowMessage(htmlErrorText, MessageBoxButtons.OK, JalmenexSystemImages.Error);
                }
                catch (Exception exception)
                {
                    var errorText = $"{ProgramRelayFBD.Properties.Resources.ReplaceMacroError}" + "\r\n\r\n" + exception;
                    var htmlErrorText = errorText.ToHtml();
                    _mainView.Presenter.ShowMessage(htmlErrorText, MessageBoxButtons.OK, JalmenexSystemImages.Error);
                }
            };

            return updateMacroCommand;
        }

        /// <summary>
        /// Refreshes an ST function element on the scheme from the library definition identified by
        /// functionUId.
        /// </summary>
        public NCommand CreateUpdateStFunctionCommand(StFunctionElement stFunction, Guid functionUId)
        {
            var updateFxCommand = new NCommand(new NCommandProperties
            {
                Text = ProgramRelayFBD.Properties.Resources.Update,
                ImageInfo =
                {
                    Image = ProgramRelayFBD.Properties.Resources.Update_16,
                    DrawMode = ImageDrawMode.Disabled
                }
            });
            // Only aggregated failures are caught and shown with details.
            updateFxCommand.Click += async (sender, args) =>
            {
                try
                {
                    // Unlike the macro update, the active document is resolved on each click.
                    await _mainView.Presenter.UpdateStFunctionElementOnScheme(functionUId, stFunction,
                            (DrawingDocument)_mainView.GetActiveView().Document)
                        .WithAggregatedExceptions();
                }
                catch (AggregateException aggregateException)
                {
                    var firstException = aggregateException.Flatten().GetBaseException();
                    // The element's string form fills the placeholder in the
                    // UpdateStComponentError resource.
                    var message = string.Format(ProgramRelayFBD.Properties.Resources.UpdateStComponentError, stFunction);
                    MessageBoxEx.ShowBaseErrorWithDetails(firstException, Brand.Current.AppTitle, message, null,
                        JalmenexSystemImages.Exclamation);
                }
            };

            return updateFxCommand;
        }

        /// <summary>
        /// Mirrors the ST function update, but calls the function-block update on the presenter.
        /// </summary>
        public NCommand CreateUpdateStFunctionBlockCommand(StFunctionBlockElement stFunctionBlock, Guid functionBlockUId)
        {
            var updateFbCommand = new NCommand(new NCommandProperties
            {
                Text = ProgramRelayFBD.Properties.Resources.Update,
                ImageInfo =
                {
                    Image = ProgramRelayFBD.Properties.Resources.Update_16,
                    DrawMode = ImageDrawMode.Disabled
                }
            });
            updateFbCommand.Click += async (sender, args) =>
            {
                try
                {
                    // As with functions, the document is taken from whichever view is active when
                    // the item is clicked.
                    await _mainView.Presenter.UpdateStFunctionBlockElementOnScheme(functionBlockUId, stFunctionBlock,
                            (DrawingDocument)_mainView.GetActiveView().Document)
                        .WithAggregatedExceptions();
                }
                catch (AggregateException aggregateException)
                {
                    var firstException = aggregateException.Flatten().GetBaseException();
                    // Non-aggregate exceptions are not caught in this handler.
                    var message = string.Format(ProgramRelayFBD.Properties.Resources.UpdateStComponentError, stFunctionBlock);
                    MessageBoxEx.ShowBaseErrorWithDetails(firstException, Brand.Current.AppTitle, message, null,
                        JalmenexSystemImages.Exclamation);
                }
            };

            return updateFbCommand;
        }

        /// <summary>
        /// The allowed types and insertable nodes are computed once, when the menu is built, to
        /// decide whether the command is enabled.
        /// </summary>
        public NCommand CreateMacroFromSelectionCommand(IEnumerable<INNode> nodes, NDrawingView view, IFormView form)
        {
            // Allowed type names depend on the device description of the presenter's current macro
            // target.
            var getAllowedTypesService = new GetAllowedTypeNamesForMacroCreatingService(form.Presenter.GetMacroTarget()
                .GetDeviceDescription());
            var resultTypeNames =
                getAllowedTypesService.GetByDocument(view.Document, "FunctionBlock", "ProgramRelayFBD.");
            var getInsertableNodesService = new GetInsertableNodesService();
            // Narrows the selected nodes to those whose types are allowed and that can be inserted
            // into view.Document.
            var insertableNodes = getInsertableNodesService.GetByTypes(resultTypeNames, nodes, view.Document);
            var macroFromSelectionCommand = new NCommand(new NCommandProperties
            {
                Text = ProgramRelayFBD.Properties.Resources.MacroFromSelectionText,
                ImageInfo =
                {
                    Image = ProgramRelayFBD.Properties.Resources.Macro_16,
                    DrawMode = ImageDrawMode.Disabled
                },
                Shortcut = new NShortcut(Keys.M, Keys.Control),
                BeginGroup = true
            })
            {
                // The command is disabled when none of the selected nodes can go into a macro. For
                // example, a selection of only disallowed types gives Count 0.
                Enabled = insertableNodes.Count > 0
            };
            // The async lambda contains no await, so it runs synchronously. The cast throws
            // InvalidCastException if view does not implement ICreateMacro.
            macroFromSelectionCommand.Click += async (sender, args) =>
            {
                ((ICreateMacro)view).CreateMacroFromSelection();
            };

            return macroFromSelectionCommand;
        }

        public NCommand CreateScrollToVariableReferencesCommand(NDrawingDocument drawingDocument, IEnumerable<VariableReferenceFromDocument> references)
        {
            // The references are materialized once so that the emptiness check and the projection
            // below enumerate the same items.
            var variableReferences = references.ToList();
            
            if (!variableReferences.Any())
            {
                // Empty input is rejected, so the parent command always has at least one child.
                // The exception message is just the parameter name.
                throw new InvalidOperationException(nameof(references));
            }

            // Builds one submenu item per reference, labelled with its path. For example, three
            // references produce a ShowReferences parent with three children.
            var subCommands = variableReferences.Select(r =>
            {
                var subCommand = new NCommand(new NCommandProperties
                {
                    Text = r.GetPath()
                });
                
                subCommand.Click += (_, __) =>
                {
                    // The search service is looked up at click time from the document's services.
                    var searchService = (SearchService)drawingDocument.GetServiceOfType(typeof(SearchService));
                    // Previous results are cleared first, so only the clicked reference is
                    // highlighted.
                    searchService.ClearResults();
                    searchService.FindElementById(r.Element.UniqueId);
                };

                return subCommand;
            }).ToArray();
            
            var command = new NCommand(new NCommandProperties
            {
                BeginGroup = true,
                Text = Resources.ShowReferences
            });

            // The parent has no Click handler of its own. It only hosts the submenu.
            command.Commands.AddRange(subCommands);
            
            return command;
        }

        /// <summary>
        /// Returns a command context, not a command, bound to Ctrl+Shift+F. It fires Executed
        /// rather than Click.
        /// </summary>
        public NCommandContext ForStFunctionCreation()
        {
            var createStFunctionCommandContext = new NCommandContext
            {
                Properties = new NCommandProperties
                {
                    ImageInfo =
                    {
                        Image = ProgramRelayFBD.Properties.Resources.FxStCreate_24
                    },
                    Shortcut = new NShortcut(Keys.F, Keys.Control | Keys.Shift),
                    Text = ProgramRelayFBD.Properties.Resources.CreateStFunctionText
                }
            };
            createStFunctionCommandContext.Executed += (_, _) =>
            {
                _mainView.Presenter.CreateStFunction();
            };

            return createStFunctionCommandContext;
        }

        /// <summary>
        /// Same as the ST function context, but bound to Ctrl+Shift+B and creating a function
        /// block.
        /// </summary>
        public NCommandContext ForStFunctionBlockCreation()
        {
            var createStFunctionBlockCommandContext = new NCommandContext
            {
                Properties = new NCommandProperties
                {
                    ImageInfo =
                    {
                        Image = ProgramRelayFBD.Properties.Resources.FbStCreate_24
                    },
                    Shortcut = new NShortcut(Keys.B, Keys.Control | Keys.Shift),
                    Text = ProgramRelayFBD.Properties.Resources.CreateStFunctionBlockText
                }
            };
            createStFunctionBlockCommandContext.Executed += (_, _) =>
            {
                _mainView.Presenter.CreateStFunctionBlock();
            };

            return createStFunctionBlockCommandContext;
        }

        public NCommand CreateEditStFunctionCommand(Func<Guid> getFunctionUId)
        {
            var editCommand = new NCommand(new NCommandProperties
            {
                Text = Resources.Edit
            });
            // The icon comes from the shared external-interfaces resources rather than this
            // project's resources.
            editCommand.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.replace;
            editCommand.Click += (_, _) =>
            {
                // The id is fetched at click time, so the document opened matches the item
                // selected when the user clicks.
                _mainView.Presenter.ShowDocumentByFunctionId(getFunctionUId());
            };

            return editCommand;
        }

        public NCommand CreateEditStFunctionBlockCommand(Func<Guid> getFunctionBlockUId)
        {
            var editCommand = new NCommand(new NCommandProperties
            {
                Text = Resources.Edit
            });
            editCommand.Properties.ImageInfo.Image = Jalmenex.ExternalInterfaces.Properties.Resources.replace;
            editCommand.Click += (_, _) =>
            {
                // Same late binding as the function edit command, but for function blocks.
                _mainView.Presenter.ShowDocumentByFunctionBlockId(getFunctionBlockUId());
            };

            return editCommand;
        }

        public NCommand CreateShowStFunctionUsagesCommand(Func<Guid> getFunctionId)
        {
            var showUsagesCommand= new NCommand(new NCommandProperties
            {
                Text = Resources.LibraryContextMenu_ShowUsages
            });

            showUsagesCommand.Properties.ImageInfo.Image = ProgramRelayFBD.Properties.Resources.FindUsages_16;
            showUsagesCommand.Click += (_, _) =>
            {
                // Each click creates a new usages panel, and this factory is passed along so the
                // panel can obtain its own commands.
                _mainView.Presenter.ShowStFunctionUsages(getFunctionId(), new ShowUsagesPanel(), this);
            };
            
            return showUsagesCommand;
        }

        public NCommand CreateShowStFunctionBlockUsagesCommand(Func<Guid> getFunctionBlockId)
        {
            var showUsagesCommand= new NCommand(new NCommandProperties
            {
                Text = Resources.LibraryContextMenu_ShowUsages
            });

            showUsagesCommand.Properties.ImageInfo.Image = ProgramRelayFBD.Properties.Resources.FindUsages_16;
            showUsagesCommand.Click += (_, _) =>
            {
                // Same as the function usages command, but searches usages of a function block.
                _mainView.Presenter.ShowStFunctionBlockUsages(getFunctionBlockId(), new ShowUsagesPanel(), this);
            };
            
            return showUsagesCommand;
        }
        
        public NCommand CreateRefreshUsagesPanelCommand(IUsagesPanelPresenter usagePanelPresenter)
        {
            var refreshCommand= new NCommand(new NCommandProperties
            {
                Text = Resources.RefreshUsagesPanel,
                ImageInfo =
                {
                    Image = Resources.RefreshUsages_16
                }
            });

            // F5 with no modifier triggers the refresh.
            refreshCommand.Properties.Shortcut = new NShortcut(Keys.F5, Keys.None);

            refreshCommand.Click += (_, _) =>
            {
                // The presenter is captured at creation, so the command always refreshes that one
                // panel.
                usagePanelPresenter.RefreshUsagesPanel();
            };
            
            return refreshCommand;
        }
        
        public NCommand CreateGoToUsageCommand(Action<NLightUIItem> executeCommandAction, NLightUIItem node)
        {
            var goToUsageCommand = new NCommand(new NCommandProperties
            {
                Text = Resources.GoToUsage,
                ImageInfo =
                {
                    Image = Resources.GoToUsages_16
                }
            });

            goToUsageCommand.Click += (_, _) =>
            {
                // A null action makes the click a no-op. The node is fixed when the command is
                // created.
                executeCommandAction?.Invoke(node);
            };

            return goToUsageCommand;
        }
    }
}
