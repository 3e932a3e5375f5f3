/*
 * Maps the exact runtime type of a visualization element store model to an adjuster for that
 * model, building each adjuster the first time it is asked for and reusing it afterwards.
 * TryGetAdjuster checks the per-instance cache first, and only on a miss walks the type chain in
 * CreateAdjusterByType. Every adjuster built there receives the same IElementStoreModelAdjuster
 * that was passed to the constructor, so they all share that one dependency. A type that matches
 * no branch produces no adjuster and is never cached, so each later request for it walks the whole
 * chain again.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Serialization
{
    /// <summary>
    /// Represents factory of element adjusters processing DTO store models of visualization elements.
    /// </summary>
    public class ElementAdjusterFactory : IElementAdjusterFactory
    {
        /// <summary>
        /// Adjuster processing DTO store model of visualization element.
        /// </summary>
        private readonly IElementStoreModelAdjuster _storeModelAdjuster;

        /// <summary>
        /// Cache of adjusters.
        /// </summary>
        private readonly Dictionary<Type, IElementAdjuster> _cache = new Dictionary<Type, IElementAdjuster>();

        /// <summary>
        /// Initializes new instance of <see cref="ElementAdjusterFactory"/> with a given visualization element DTO store model adjuster.
        /// </summary>
        /// <param name="storeModelAdjuster">The visualization element DTO store model adjuster.</param>
        /// <exception cref="ArgumentNullException">Thrown if adjuster is <see langword="null"/>.</exception>
        public ElementAdjusterFactory(IElementStoreModelAdjuster storeModelAdjuster) =>
            _storeModelAdjuster = storeModelAdjuster ?? throw new ArgumentNullException(nameof(storeModelAdjuster));

        #region IElementAdjusterFactory members

        /// <summary>
        /// Tries get visualization element DTO store model adjuster.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="adjuster">[out] The visualization element store model adjuster for a given type.</param>
        /// <returns><see langword="true"/> if adjuster is found; otherwise <see langword="false"/>.</returns>
        public bool TryGetAdjuster(Type type, out IElementAdjuster adjuster)
        {
            // A hit returns the instance made by an earlier call, so repeated lookups for one type
            // share one adjuster object. A null type reaches the dictionary lookup first, which
            // throws ArgumentNullException before any branch is tried.
            if (_cache.TryGetValue(type, out adjuster)) { return true; }

            // On a miss the type is matched by exact equality, so a subclass of a listed store
            // model gets no adjuster. For example, a first call with typeof(ElementTonStoreModel)
            // falls through to the ElementTonStoreModel branch and builds an
            // ElementTonStoreModelAdjuster, which the next call with that type gets from the
            // cache.
            adjuster = CreateAdjusterByType(type);
            // An unmatched type such as typeof(string) leaves adjuster null and returns false
            // without storing anything, so the cache only ever holds non-null adjusters.
            if (adjuster is null) { return false; }

            // Storing only after the null check is what lets the TryGetValue above treat every hit
            // as a usable adjuster. The indexer overwrites an existing key instead of throwing.
            _cache[type] = adjuster;
            return true;
        }

        #endregion IElementAdjusterFactory members

        #region Private helpers

        /// <summary>
        /// Creates used visualization element DTO store model adjuster.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The used visualization element DTO store model adjuster.</returns>
        private IElementAdjuster CreateAdjusterByType(Type type)
        {
            // Each branch compares against one concrete store model type and returns a new
            // adjuster wrapping the shared store model adjuster. No type can match two branches,
            // so their order only changes how many comparisons a lookup costs, and the first match
            // returns at once.
            if (type == typeof(ElementAriphmeticStoreModel))
                return new ElementArithmeticStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementBitFunctionStoreModel))
                return new ElementBitFunctionStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementBlinkStoreModel))
                return new ElementBlinkStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementClockStoreModel))
                return new ElementClockStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementClockWeekStoreModel))
                return new ElementClockWeekStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementCompareFunctionStoreModel))
                return new ElementCompareFunctionStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementConstantStoreModel))
                return new ElementConstantStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementConvertationStoreModel))
                return new ElementConvertationStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementCounterCtStoreModel))
                return new ElementCounterCtStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementCounterCtuStoreModel))
                return new ElementCounterCtuStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementDtrigStoreModel))
                return new ElementDtrigStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementFSelStoreModel))
                return new ElementFSelStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementFtrigStoreModel))
                return new ElementFtrigStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementInputAnalogStoreModel))
                return new ElementInputAnalogStoreModelAdjuster(_storeModelAdjuster);
            // ElementInputAnalogStoreModel is checked before ElementInputStoreModel, but the
            // comparison is by exact type, so neither check can pick up the other model's
            // instances, even if one type derived from the other.
            if (type == typeof(ElementInputStoreModel))
                return new ElementInputStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementLoadFbStoreModel))
                return new ElementLoadFbStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementLogicStoreModel))
                return new ElementLogicStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementMacroStoreModel))
                return new ElementMacroStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementOutputAnalogStoreModel))
                return new ElementOutputAnalogStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementOutputStoreModel))
                return new ElementOutputStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementRsStoreModel))
                return new ElementRsStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementRtrigStoreModel))
                return new ElementRTrigStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementShiftStoreModel))
                return new ElementShiftStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementSrStoreModel))
                return new ElementSrStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementTofStoreModel))
                return new ElementTofStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementTonStoreModel))
                return new ElementTonStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ElementTpStoreModel))
                return new ElementTpStoreModelAdjuster(_storeModelAdjuster);
            // The remaining branches cover models whose names do not start with Element, such as
            // the dynamic input and output, macro and module port, variable reading and writing,
            // PID and ST function models. They are matched the same way.
            if (type == typeof(InputDynamicStoreModel))
                return new InputDynamicStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(MacroInputStoreModel))
                return new MacroInputStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(MacroOutputStoreModel))
                return new MacroOutputStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ModuleInputElementStoreModel))
                return new ModuleInputElementStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(ModuleOutputElementStoreModel))
                return new ModuleOutputElementStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(NetworkVariableReadingElementStoreModel))
                return new NetworkVariableReadingElementStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(NetworkVariableWritingElementStoreModel))
                return new NetworkVariableWritingElementStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(OutputDynamicStoreModel))
                return new OutputDynamicStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(PidElementStoreModel))
                return new PidElementStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(PidRegElementStoreModel))
                return new PidRegElementStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(StFunctionBlockElementStoreModel))
                return new StFunctionBlockElementStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(StFunctionElementStoreModel))
                return new StFunctionElementStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(VariableReadingElementStoreModel))
                return new VariableReadingElementStoreModelAdjuster(_storeModelAdjuster);
            if (type == typeof(VariableWritingElementStoreModel))
                return new VariableWritingElementStoreModelAdjuster(_storeModelAdjuster);

            // This is reached only when no branch matched. TryGetAdjuster turns the null into a
            // false result rather than an exception, and supporting a new store model means adding
            // a branch above.
            return null;
        }

        #endregion Private helpers
    }
}
