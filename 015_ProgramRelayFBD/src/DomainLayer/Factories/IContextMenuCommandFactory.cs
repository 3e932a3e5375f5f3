/*
 * Declares one factory that builds the NCommand objects used by diagram context menus. Each method
 * returns a command built from its arguments. Several methods take Func delegates instead of ids
 * or macro lists, so the value is fetched each time the implementation invokes the delegate rather
 * than being fixed by the caller when the command is created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Factories;

public interface IContextMenuCommandFactory
{
    NCommand CreateEditStFunctionCommand(Func<Guid> getFunctionUId);
    
    NCommand CreateEditStFunctionBlockCommand(Func<Guid> getFunctionBlockUId);
    
    NCommand CreateDeleteCommand();
    
    NCommand CreateEditMacroCommand(Func<IEnumerable<ElementMacro>> getMacroes);
    
    /// <summary>
    /// Takes the macro and its id together. commandName is optional and is passed as null when
    /// omitted, which leaves naming to the implementation.
    /// </summary>
    NCommand CreateUpdateMacroCommand(ElementMacro elementMacro, Guid macroId, string commandName = null);

    NCommand CreateReplaceMacroCommand(ElementMacro elementMacro, DrawingDocument drawingDocument, IWin32Window owner);
    
    NCommand CreateScrollToVariableReferencesCommand(NDrawingDocument drawingDocument, IEnumerable<ProgramRelayFBD.Helper.VariableReferenceFromDocument> references);

    NCommand CreateShowStFunctionUsagesCommand(Func<Guid> getFunctionId);
    
    NCommand CreateShowStFunctionBlockUsagesCommand(Func<Guid> getFunctionBlockId);
    
    NCommand CreateUpdateStFunctionCommand(SchemeModels.Elements.StFunctionElement stFunction, Guid functionUId);
    
    NCommand CreateUpdateStFunctionBlockCommand(SchemeModels.Elements.StFunctionBlockElement stFunctionBlock, Guid functionBlockUId);
    
    NCommand CreateMacroFromSelectionCommand(IEnumerable<Nevron.Dom.INNode> nodes, NDrawingView view, IFormView form);

    NCommand CreateCopyCommand();
    
    NCommand CreatePasteCommand();
    
    NCommand CreateAddToWatchCommand();
    
    NCommand CreatePropertiesCommand();
    
    NCommand CreateRefreshUsagesPanelCommand(IUsagesPanelPresenter usagePanelPresenter);
    
    /// <summary>
    /// The caller supplies both the action to run and the node it applies to, so what the command
    /// does is decided outside the factory.
    /// </summary>
    NCommand CreateGoToUsageCommand(Action<NLightUIItem> executeCommandAction, NLightUIItem node);
}
