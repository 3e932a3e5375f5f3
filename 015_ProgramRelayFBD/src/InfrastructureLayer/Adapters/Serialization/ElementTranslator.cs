/*
 * Converts scheme elements to and from their serialization store models in both directions. From
 * picks a concrete Element by the runtime type of the store model. Where one store model is shared
 * by several element kinds, a helper chooses the class by the FbType kept in the stored element
 * model. To works the other way, matching on the element's runtime type and folding some element
 * classes into a shared store model. Variable-reading, LOAD/STORE and network-reading elements
 * also append (element, connected id) pairs to a list owned by the caller, which is left to
 * resolve those ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

/// <summary>
/// Holds only static members, so it is never instantiated and keeps no state between calls; the
/// only shared state is the list the caller passes to From.
/// </summary>
public sealed class ElementTranslator
{
    /// <summary>
    /// The connectedElements list is only appended to, never cleared, so pairs from earlier calls
    /// stay in it. Input and output store models wrap their inner element snapshot together with
    /// Index, and for outputs also OrderExecution, in a dedicated snapshot type. Other store models
    /// build the snapshot themselves.
    /// </summary>
    internal static Element From(BaseElementStoreModel storeModel, List<(Element, Guid)> connectedElements)
    {
        // Arms are tested top to bottom and the first matching type pattern wins. Type patterns
        // never match null, so a null storeModel falls through to the discard arm and throws
        // NotSupportedException with no message. NotDefinedElementStoreModel is the one recognised
        // case that produces no element.
        Element element = storeModel switch
        {
            VariableReadingElementStoreModel variableReadingElementStoreModel => AddToConnectedElementCollection(
                ElementVariable.FromSnapshot(variableReadingElementStoreModel.CreateElementSnapshot()),
                variableReadingElementStoreModel.ConnectedElements, connectedElements),
            VariableWritingElementStoreModel a => ElementVarSTORE.FromSnapshot(a.CreateElementSnapshot()),
            ElementInputStoreModel a => ElementInput.FromSnapshot(new ElementInputSnapshot(
                a.ElementModel.CreateElementSnapshot(), a.Index)),
            ElementInputAnalogStoreModel a => ElementInputAnalogue.FromSnapshot(a.CreateElementSnapshot()),
            ElementOutputStoreModel a => ElementOutput.FromSnapshot(new ElementOutputSnapshot(
                a.ElementModel.CreateElementSnapshot(), a.Index, a.OrderExecution)),
            ElementOutputAnalogStoreModel a => ElementOutputAnalogue.FromSnapshot(a.CreateElementSnapshot()),
            ElementBlinkStoreModel a => ElementBLINK.FromSnapshot(a.CreateElementSnapshot()),
            ElementTofStoreModel a => ElementTimerTOF.FromSnapshot(a.CreateElementSnapshot()),
            ElementTpStoreModel a => ElementTimerTP.FromSnapshot(a.CreateElementSnapshot()),
            ElementTonStoreModel a => ElementTimerTON.FromSnapshot(a.CreateElementSnapshot()),
            ElementRtrigStoreModel a => ElementRTRIG.FromSnapshot(a.CreateElementSnapshot()),
            ElementFtrigStoreModel a => ElementFTRIG.FromSnapshot(a.CreateElementSnapshot()),
            ElementRsStoreModel a => ElementTriggerRS.FromSnapshot(a.CreateElementSnapshot()),
            ElementSrStoreModel a => ElementTriggerSR.FromSnapshot(a.CreateElementSnapshot()),
            ElementDtrigStoreModel a => ElementDTRIG.FromSnapshot(a.CreateElementSnapshot()),
            ElementLogicStoreModel a => ElementLogic.FromSnapshot(a.CreateElementSnapshot()),
            ElementAriphmeticStoreModel a => ElementAriphmetic.FromSnapshot(a.CreateElementSnapshot()),
            ElementBitFunctionStoreModel m => FromBitFunctionStoreModel(m),
            ElementCompareFunctionStoreModel m => FromCompareFunctionStoreModel(m),
            ElementFSelStoreModel a => ElementFSel.FromSnapshot(a.CreateElementSnapshot()),
            ElementShiftStoreModel a => ElementSHIFT.FromSnapshot(a.CreateElementSnapshot()),
            ElementConvertationStoreModel m => FromConvertationStoreModel(m),
            ElementCounterCtStoreModel m => FromCounterStoreModel(m),
            ElementCounterCtuStoreModel a => ElementCounterCTU.FromSnapshot(a.CreateElementSnapshot()),
            ElementClockStoreModel a => ElementClock.FromSnapshot(a.CreateElementSnapshot()),
            ElementClockWeekStoreModel a => ElementClockWeek.FromSnapshot(a.CreateElementSnapshot()),
            ElementConstantStoreModel a => ElementConstant.FromSnapshot(a.CreateElementSnapshot()),
            PidElementStoreModel a => PidElement.FromSnapshot(a.CreateElementSnapshot()),
            PidRegElementStoreModel a => PidRegElement.FromSnapshot(a.CreateElementSnapshot()),
            ElementLoadFbStoreModel m => AddToConnectedElementCollection(FromLoadFbStoreModel(m), m.ConnectedElements,
                connectedElements),
            NetworkVariableReadingElementStoreModel a => AddToConnectedElementCollection(
                ElementNetReading.FromSnapshot(a.CreateElementSnapshot()), a.ConnectedElements, connectedElements),
            NetworkVariableWritingElementStoreModel a => ElementNetWriting.FromSnapshot(a.CreateElementSnapshot()),
            ElementMacroStoreModel a => ElementMacro.FromSnapshot(a.CreateElementMacroSnapshot()),
            MacroInputStoreModel a => MacroInput.FromSnapshot(a.CreateElementSnapshot()),
            MacroOutputStoreModel a => MacroOutput.FromSnapshot(a.CreateElementSnapshot()),
            StFunctionElementStoreModel a => StFunctionElement.FromSnapshot(a.CreateStFunctionElementSnapshot()),
            StFunctionBlockElementStoreModel a => StFunctionBlockElement.FromSnapshot(
                a.CreateStFunctionBlockElementSnapshot()),
            NotDefinedElementStoreModel => null,
            _ => throw new NotSupportedException()
        };
        // May be null when the stored element was NotDefinedElementStoreModel, so callers must
        // allow for a null result.
        return element;
    }

    /// <summary>
    /// Several element classes share one store model: ElementEXTRACT, ElementPUTBIT and
    /// ElementDECODE32 share the bit-function model. ElementCompare and ElementSEL share the
    /// compare model, and ElementToBit, ElementToInt and ElementToFloat share the conversion model.
    /// ElementCounterCT and ElementCounterCTN also share a model, as do ElementStoreFB and
    /// ElementLoadFB. From tells them apart again only through the FbType carried in the snapshot.
    /// </summary>
    internal static BaseElementStoreModel To(Element element)
    {
        // Because the first matching arm wins, any arm for a derived element class must stay above
        // the arm for its base class, or the derived class is serialized as its base. Trigger
        // elements supply CreateElementBlockSnapshot, and the shared-model cases pass the base
        // CreateElementSnapshot. A null element reaches the discard arm, where element.GetType()
        // throws NullReferenceException instead of NotSupportedException.
        BaseElementStoreModel m = element switch
        {
            ElementVarSTORE a => VariableWritingElementStoreModel.From(a.CreateSnapshot()),
            ElementConstant a => ElementConstantStoreModel.From(a.CreateSnapshot()),
            ElementVariable a => VariableReadingElementStoreModel.From(a.CreateSnapshot()),
            MacroInput a => MacroInputStoreModel.From(a.CreateSnapshot()),
            MacroOutput a => MacroOutputStoreModel.From(a.CreateSnapshot()),
            ElementInputAnalogue a => ElementInputAnalogStoreModel.From(a.CreateSnapshot()),
            ElementInput a => ElementInputStoreModel.From(a.CreateSnapshot()),
            ElementOutputAnalogue a => ElementOutputAnalogStoreModel.From(a.CreateSnapshot()),
            ElementOutput a => ElementOutputStoreModel.From(a.CreateSnapshot()),
            ElementBLINK a => ElementBlinkStoreModel.From(a.CreateSnapshot()),
            ElementTimerTOF a => ElementTofStoreModel.From(a.CreateSnapshot()),
            ElementTimerTON a => ElementTonStoreModel.From(a.CreateSnapshot()),
            ElementTimerTP a => ElementTpStoreModel.From(a.CreateSnapshot()),
            ElementRTRIG a => ElementRtrigStoreModel.From(a.CreateElementBlockSnapshot()),
            ElementFTRIG a => ElementFtrigStoreModel.From(a.CreateElementBlockSnapshot()),
            ElementTriggerRS a => ElementRsStoreModel.From(a.CreateElementBlockSnapshot()),
            ElementTriggerSR a => ElementSrStoreModel.From(a.CreateElementBlockSnapshot()),
            ElementDTRIG a => ElementDtrigStoreModel.From(a.CreateElementBlockSnapshot()),
            ElementLogic a => ElementLogicStoreModel.From(a.CreateSnapshot()),
            ElementAriphmetic => ElementAriphmeticStoreModel.From(element.CreateElementSnapshot()),
            ElementEXTRACT or ElementPUTBIT or ElementDECODE32 => ElementBitFunctionStoreModel.From(
                element.CreateElementSnapshot()),
            ElementCompare or ElementSEL => ElementCompareFunctionStoreModel.From(
                element.CreateElementSnapshot()),
            ElementFSel => ElementFSelStoreModel.From(element.CreateElementSnapshot()),
            ElementSHIFT => ElementShiftStoreModel.From(element.CreateElementSnapshot()),
            ElementToBit or ElementToInt or ElementToFloat => ElementConvertationStoreModel.From(
                element.CreateElementSnapshot()),
            ElementCounterCT a => ElementCounterCtStoreModel.From(a.CreateSnapshot()),
            ElementCounterCTN a => ElementCounterCtStoreModel.From(a.CreateSnapshot()),
            ElementCounterCTU a => ElementCounterCtuStoreModel.From(a.CreateSnapshot()),
            ElementClockWeek a => ElementClockWeekStoreModel.From(a.CreateSnapshot()),
            ElementClock a => ElementClockStoreModel.From(a.CreateSnapshot()),
            PidElement a => PidElementStoreModel.From(a.CreateSnapshot()),
            PidRegElement a => PidRegElementStoreModel.From(a.CreateSnapshot()),
            ElementStoreFB a => ElementLoadFbStoreModel.From(a.CreateSnapshot()),
            ElementLoadFB a => ElementLoadFbStoreModel.From(a.CreateSnapshot()),
            ElementNetWriting a => NetworkVariableWritingElementStoreModel.From(a.CreateSnapshot()),
            ElementNetReading a => NetworkVariableReadingElementStoreModel.From(a.CreateSnapshot()),
            ElementMacro a => ElementMacroStoreModel.From(a.CreateSnapshot()),
            StFunctionElement a => StFunctionElementStoreModel.From(a.CreateSnapshot()),
            StFunctionBlockElement a => StFunctionBlockElementStoreModel.From(a.CreateSnapshot()),
            _ => throw new NotSupportedException(element.GetType().FullName),
        };
        // Every arm either returns a store model from its From factory or throws, so a result only
        // comes back for the element types listed above.
        return m;
    }

    /// <summary>
    /// Splits the shared compare store model back into SEL or ElementCompare. S5, S7, RP, EQ, GT and NotEqual all
    /// become ElementCompare, which keeps its own FbType in the snapshot. Any other FbType throws
    /// with the localized FbNotSupported message.
    /// </summary>
    private static Element FromCompareFunctionStoreModel(ElementCompareFunctionStoreModel m)
    {
        // Undoes the To arm that folds ElementCompare and ElementSEL into one store model. For
        // example, a stored FbType of SEL produces ElementSEL, while GT produces ElementCompare.
        Element element = m.ElementModel.FbType switch
        {
            Jalmenex.ProgrammableRelay.FB.SEL => ElementSEL.FromSnapshot(m.CreateElementSnapshot()),
            Jalmenex.ProgrammableRelay.FB.S5 or Jalmenex.ProgrammableRelay.FB.S7 or Jalmenex.ProgrammableRelay.FB.RP
                or Jalmenex.ProgrammableRelay.FB.EQ or Jalmenex.ProgrammableRelay.FB.GT or Jalmenex.ProgrammableRelay.FB.NotEqual
                => ElementCompare.FromSnapshot(m.CreateElementSnapshot()),
            _ => throw new NotSupportedException(string.Format(
                Jalmenex.ProgrammableRelay.Properties.Resources.FbNotSupported, m.ElementModel.FbType))
        };
        return element;
    }

    /// <summary>
    /// Undoes the To arm that stores ElementEXTRACT, ElementPUTBIT and ElementDECODE32 in one
    /// bit-function model, choosing the class by the stored FbType. Both DECODE32 and DECODE32I
    /// produce ElementDECODE32. The two codes therefore differ only inside the snapshot, not in the
    /// element class. Any other FbType throws NotSupportedException, formatted with the localized
    /// FbNotSupported message.
    /// </summary>
    private static Element FromBitFunctionStoreModel(ElementBitFunctionStoreModel m)
    {
        Element element = m.ElementModel.FbType switch
        {
            Jalmenex.ProgrammableRelay.FB.EXTRACT => ElementEXTRACT.FromSnapshot(m.CreateElementSnapshot()),
            Jalmenex.ProgrammableRelay.FB.PUTBIT => ElementPUTBIT.FromSnapshot(m.CreateElementSnapshot()),
            Jalmenex.ProgrammableRelay.FB.DECODE32 or Jalmenex.ProgrammableRelay.FB.DECODE32I => ElementDECODE32
                .FromSnapshot(m.CreateElementSnapshot()),
            _ => throw new NotSupportedException(string.Format(
                Jalmenex.ProgrammableRelay.Properties.Resources.FbNotSupported, m.ElementModel.FbType))
        };
        return element;
    }

    /// <summary>
    /// Splits the shared conversion model back into ElementToBit, ElementToInt or ElementToFloat,
    /// one class per FbType value. Any other value throws NotSupportedException with the localized
    /// message, so a conversion element kind added on the To side also needs a case here.
    /// </summary>
    private static Element FromConvertationStoreModel(ElementConvertationStoreModel m)
    {
        Element element = m.ElementModel.FbType switch
        {
            Jalmenex.ProgrammableRelay.FB.TO_BIT => ElementToBit.FromSnapshot(m.CreateElementSnapshot()),
            Jalmenex.ProgrammableRelay.FB.TO_INT => ElementToInt.FromSnapshot(m.CreateElementSnapshot()),
            Jalmenex.ProgrammableRelay.FB.TO_FLOAT => ElementToFloat.FromSnapshot(m.CreateElementSnapshot()),
            _ => throw new NotSupportedException(string.Format(
                Jalmenex.ProgrammableRelay.Properties.Resources.FbNotSupported, m.ElementModel.FbType))
        };
        return element;
    }

    /// <summary>
    /// The counter store model wraps a block model, so FbType is read one level deeper, through
    /// ElementBlockModel.ElementModel. Only CT and CTN share this model; CTU has its own store
    /// model and never reaches this method.
    /// </summary>
    private static Element FromCounterStoreModel(ElementCounterCtStoreModel m)
    {
        Element element = m.ElementBlockModel.ElementModel.FbType switch
        {
            Jalmenex.ProgrammableRelay.FB.CT => ElementCounterCT.FromSnapshot(m.CreateElementSnapshot()),
            Jalmenex.ProgrammableRelay.FB.CTN => ElementCounterCTN.FromSnapshot(m.CreateElementSnapshot()),
            _ => throw new NotSupportedException(string.Format(
                Jalmenex.ProgrammableRelay.Properties.Resources.FbNotSupported,
                m.ElementBlockModel.ElementModel.FbType))
        };
        return element;
    }


    /// <summary>
    /// Pairs the same element with each connected id and returns that element, which lets a switch
    /// arm both create the element and record its links in one expression. For example, element E
    /// with ids g1 and g2 appends (E, g1) then (E, g2). An empty id sequence adds nothing.
    /// </summary>
    private static Element AddToConnectedElementCollection(Element element, IEnumerable<Guid> connectedElementIds,
        List<(Element, Guid)> connectedElementColection)
    {
        // AddRange enumerates the Select at once, so the pairs are in the list before the method
        // returns. A null id sequence makes Select throw ArgumentNullException.
        connectedElementColection.AddRange(connectedElementIds.Select(item => new ValueTuple<Element, Guid>(element, item)));
        return element;
    }

    /// <summary>
    /// Reverses the To arms that store both ElementLoadFB and ElementStoreFB as
    /// ElementLoadFbStoreModel: LOAD gives ElementLoadFB and STORE gives ElementStoreFB. From's
    /// caller then records connected ids for whichever was built.
    /// </summary>
    private static Element FromLoadFbStoreModel(ElementLoadFbStoreModel m)
    {
        Element element = m.ElementModel.FbType switch
        {
            Jalmenex.ProgrammableRelay.FB.LOAD => ElementLoadFB.FromSnapshot(m.CreateElementSnapshot()),
            Jalmenex.ProgrammableRelay.FB.STORE => ElementStoreFB.FromSnapshot(m.CreateElementSnapshot()),
            _ => throw new NotSupportedException(string.Format(
                Jalmenex.ProgrammableRelay.Properties.Resources.FbNotSupported, m.ElementModel.FbType))
        };
        return element;
    }
}
