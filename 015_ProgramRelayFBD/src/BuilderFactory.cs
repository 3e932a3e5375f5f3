using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Построители блоков, которые есть в самом реле: блок получает экземпляр в программе с
    /// переменными, заполненными настройками элемента, и его вызов.
    /// </summary>
    internal static class BuilderFactory
    {
        /// <summary>
        /// Настройки ПИД-регулятора, которые элемент отдаёт по имени переменной блока.
        /// </summary>
        private static readonly HashSet<string> PidRegSettings = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "MODE", "KP", "TI", "TD", "POROGSP", "OETYPE", "POWER_DEF", "PMAX", "PMIN", "TSM", "TIMP", "YLUFT", "PV0", "XN"
        };

        public static IReadOnlyDictionary<FB, Func<ProgramCode, IBuilderContract, FunctionalBlockInstance>> Builders { get; } =
            new Dictionary<FB, Func<ProgramCode, IBuilderContract, FunctionalBlockInstance>>
            {
                [FB.PidReg] = (program, element) => BuildInstance(program, element, FB.PidReg, PidRegSettings)
            };

        /// <summary>
        /// Переменные, которые читают блоки чтения, хранятся там, где их указал элемент; в
        /// переменные настроек записываются значения свойств элемента.
        /// </summary>
        private static FunctionalBlockInstance BuildInstance(ProgramCode program, IBuilderContract element, FB type,
            ISet<string> settings)
        {
            var block = FunctionalBlocks.GetBlock(type);
            var storages = (StorageType[])element.GetValueToBuilder("Storages", null);
            var variables = block.Variables.Select((variable, index) => new VariableTemplate(variable.Name, variable.ValueType,
                storages[index], settings.Contains(variable.Name) ? element.GetValueToBuilder(variable.Name, null) : variable.DefaultValue));
            var instance = program.Generator.CreateInstance(new FunctionalBlockTemplate(type, block.Name, variables));
            program.ListBlockInstance[element] = instance;
            program.AddFunctionalBlockToCode(instance);
            return instance;
        }
    }
}
