/*
 * Supplies the fixed pin layouts of the built-in function blocks. A static factory maps a block
 * element type to a director whose title inputs and outputs list that block's named, typed pins.
 * Each director is created with the shared ElementBuilder.Instance and hands the builder and both
 * pin lists to the base director constructor. The separator override draws its one line through
 * that same builder. Any element type not listed in the factory switch is rejected.
 */
using System;
using System.Collections.Generic;

using Nevron.Diagram;

using Jalmenex.ProgrammableRelay;


using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.Factories.ElementBuilders;
using ElementTools = ProgramRelayFBD;

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// The attribute makes instances eligible for runtime serialization; the class declares no
    /// fields, so only the state held by the base director is serialized.
    /// </summary>
    [Serializable]
    sealed class FunctionalBlocksDirector : FunctionalBlocksBaseDirector
    {
        /// <summary>
        /// Adds no state of its own; the builder and both pin sequences are passed unchanged to the
        /// base director.
        /// </summary>
        public FunctionalBlocksDirector(ElementBuilder elementBuilder,
            IEnumerable<InputDescription> titleInputs,
            IEnumerable<OutputDescription> titleOutputs)
            : base(elementBuilder, titleInputs, titleOutputs)
        {
        }

        /// <summary>
        /// Single-stroke separator: one straight line from (startX, startY) to (endX, endY).
        /// Because this is an iterator, the primitive is only built when the result is enumerated,
        /// and enumerating it a second time builds a new primitive.
        /// </summary>
        protected override IEnumerable<NPrimitiveModel> BuildVerticalSeparator(float startX, float startY, float endX, float endY)
        {
            // The builder held by the base class creates the primitive, and no offset is applied,
            // so the endpoints are drawn exactly as passed.
            yield return _elementBuilder.BuildLinePrimitive(startX, startY, endX, endY);
        }



        /// <summary>
        /// Chooses the pin layout by the simple type name of TElement, so only the class name is
        /// compared and not its namespace. A name with no matching arm throws
        /// NotSupportedException. Every call builds a new director with new description arrays. For
        /// example, From&lt;ElementTriggerRS&gt;() yields inputs R and S and output Q, all Boolean,
        /// while From&lt;ElementTriggerSR&gt;() lists the same pins with S first.
        /// </summary>
        internal static FunctionalBlocksDirector From<TElement>() where TElement : ElementBlock
        {
            // Boolean pins use the two-argument description. The UnsignedInteger16 parameter pins
            // (T, Ton, Toff, Th, Tl, N) use the four-argument form with false and a text-primitive
            // name; TP, TON and TOF all share "textPrimitiveT". CTN is the only layout here whose
            // output Q is UnsignedInteger16 rather than Boolean. The two PID arms, reached through
            // the ElementTools alias, produce identical layouts: Boolean E, Float Pv and Sp, and
            // Float output Pwr.
            return typeof(TElement).Name switch
            {
                nameof(ElementTriggerRS) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("R", VariableType.Boolean),
                                                                                                    new("S", VariableType.Boolean) },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementTriggerSR) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("S", VariableType.Boolean),
                                                                                                    new("R", VariableType.Boolean) },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementRTRIG) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("I", VariableType.Boolean) },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementFTRIG) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("I", VariableType.Boolean) },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementDTRIG) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("S", VariableType.Boolean),
                                                                                                    new("D", VariableType.Boolean),
                                                                                                    new("C", VariableType.Boolean),
                                                                                                    new("R", VariableType.Boolean) },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementTimerTP) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("I", VariableType.Boolean),
                                                                                                   new("T", VariableType.UnsignedInteger16, false, "textPrimitiveT") },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementTimerTON) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("I", VariableType.Boolean),
                                                                                                    new("Ton", VariableType.UnsignedInteger16, false, "textPrimitiveT") },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementTimerTOF) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("I", VariableType.Boolean),
                                                                                                    new("Toff", VariableType.UnsignedInteger16, false, "textPrimitiveT") },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementBLINK) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("I", VariableType.Boolean),
                                                                                                    new("Th", VariableType.UnsignedInteger16, false, "textPrimitiveTh"),
                                                                                                    new("Tl", VariableType.UnsignedInteger16, false, "textPrimitiveTl") },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementCounterCT) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("C", VariableType.Boolean),
                                                                                                    new("N", VariableType.UnsignedInteger16, false, "textPrimitiveN") },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementCounterCTN) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("U", VariableType.Boolean),
                                                                                                    new("D", VariableType.Boolean),
                                                                                                    new("R", VariableType.Boolean),
                                                                                                    new("N", VariableType.UnsignedInteger16, false, "textPrimitiveN") },
                                                                                            new OutputDescription[] { new("Q", VariableType.UnsignedInteger16) }),

                nameof(ElementCounterCTU) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("C", VariableType.Boolean),
                                                                                                    new("R", VariableType.Boolean),
                                                                                                    new("N", VariableType.UnsignedInteger16, false, "textPrimitiveN") },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementClock) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("Th", VariableType.UnsignedInteger16, false, "textPrimitiveTh"),
                                                                                                    new("Tl", VariableType.UnsignedInteger16, false, "textPrimitiveTl") },
                                                                                            new OutputDescription[] { new("Q", VariableType.Boolean) }),
                nameof(ElementTools.PidElement) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("E", VariableType.Boolean),
                                                                                                    new("Pv", VariableType.Float),
                                                                                                    new("Sp", VariableType.Float) },
                                                                                            new OutputDescription[] { new("Pwr", VariableType.Float) }),
                nameof(ElementTools.PidRegElement) => new FunctionalBlocksDirector(ElementBuilder.Instance, new InputDescription[] { new("E", VariableType.Boolean),
                                                                                                    new("Pv", VariableType.Float),
                                                                                                    new("Sp", VariableType.Float) },
                                                                                            new OutputDescription[] { new("Pwr", VariableType.Float) }),
                _ => throw new NotSupportedException()
            };
        }
    }
}
