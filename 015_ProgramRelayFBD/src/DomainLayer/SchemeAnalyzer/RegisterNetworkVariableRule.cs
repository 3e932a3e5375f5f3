/*
 * One instance collects every network reading element it sees across ExecuteRule calls. Each new
 * one is compared with all earlier ones, so the order in which elements arrive decides which pair
 * is reported.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.Dom;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    /// Запоминает регистры сетевых переменных блоков программы: две разные сетевые переменные не
    /// могут занимать один регистр (биты одного регистра - разные переменные).
    /// </summary>
    internal sealed class RegisterNetworkVariableRule : BaseRule
    {
        /// <summary>
        /// Nothing here clears this list, so it holds every element checked by this instance.
        /// </summary>
        private readonly List<(NetworkVariableInfo Variable, Element Element)> _registered = new List<(NetworkVariableInfo, Element)>();

        public RegisterNetworkVariableRule(IProjectSettingsModelRepository projectSettingsModelRepo, BaseRule nextRule = null)
            : base(nextRule)
        {
        }

        internal override void ExecuteRule(Element element)
        {
            // An element is skipped unless it is a network reading with exactly one
            // NetworkVariableInfo descriptor.
            if (!(element is ElementNetReading elementNetReading)
                || !(elementNetReading.GetVariableDescriptors().SingleOrDefault() is NetworkVariableInfo variable))
            {
                return;
            }

            // Entries with the same VariableModel are ignored, so one variable read by several
            // blocks is allowed.
            var same = _registered.FirstOrDefault(item => item.Variable.VariableModel != variable.VariableModel && IsSameRegister(item.Variable, variable));
            if (same.Variable != null)
            {
                throw new CompilerException(Resources.NetworkVariableHaveSameRegisters, new List<INNode> { same.Element, element });
            }

            _registered.Add((variable, element));
        }

        private static bool IsSameRegister(NetworkVariableInfo first, NetworkVariableInfo second)
        {
            var a = first.VariableModel;
            var b = second.VariableModel;
            // Half-open range test: register 10 with 2 registers covers 10–11 and register 11 with
            // 1 covers 11; 10 < 12 and 11 < 12 gives overlap.
            bool overlap = a.Register < b.Register + b.GetRegisterCount() && b.Register < a.Register + a.GetRegisterCount();
            // Two Bool variables on different bits of an overlapping register do not clash; the
            // same bit does.
            bool bitsOfRegister = a.Type == Jalmenex.ProgrammableRelay.VariableType.Bool
                && b.Type == Jalmenex.ProgrammableRelay.VariableType.Bool && a.Bit != b.Bit;
            return overlap && !bitsOfRegister;
        }
    }
}
