/*
 * Creates macros as drawing documents from a device description, through one shared instance since
 * the constructor is private. Both creation paths clone the description, build the document with
 * the macro in/out factory and the service variable descriptors, and mark the result as modified.
 */
namespace ProgramRelayFBD.DomainLayer.Factories
{
    using System.Collections.Generic;
    using Nevron.Diagram;
    using Jalmenex.ProgrammableRelay;
    using ProgramRelayFBD.DomainLayer.Interfaces;
    using ProgramRelayFBD.Macroes;

    public class MacroFactory : IMacroFactory
    {
        private MacroFactory()
        {
        }

        public static MacroFactory Instance => _instance;

        public Macro CreateEmptyMacro(DeviceDescription description)
        {
            var descriptionClone = description.Clone();
            // The in/out lists are replaced on the clone, so an empty macro starts with no inputs
            // or outputs while the passed description keeps its own.
            descriptionClone.InputDescriptions = new List<InOutDescription>();
            descriptionClone.OutputDescriptions = new List<InOutDescription>();

            return CreateDefaultMacro(descriptionClone);
        }

        public Macro CreateMacro(DeviceDescription description)
        {
            return CreateDefaultMacro(description.Clone());
        }

        private static Macro CreateDefaultMacro(DeviceDescription macroDescription)
        {
            Macro macro = new DrawingDocument.Builder<Macro>(macroDescription).SetInputsOutputsFactory(new InputsOutputsMacroFactory()).AddServiceVariableDescriptors()
                .GetResult();
            macro.IsModified = true;

            return macro;
        }

        private static readonly MacroFactory _instance = new MacroFactory();
    }
}
