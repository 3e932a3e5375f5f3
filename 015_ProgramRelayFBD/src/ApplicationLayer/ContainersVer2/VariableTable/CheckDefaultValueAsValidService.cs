/*
 * Checks a proposed default value against the minimum and maximum stored for a variable, throwing
 * ArgumentException with a resource message when it lies outside them. The presenter is set only
 * through WithOpenedExtensionPanel and is notified only after both checks pass.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable
{
    public sealed class CheckDefaultValueAsValidService
    {
        private readonly IMappingParameterRepository _variablePropertyRepo;
        /// <summary>
        /// Stays null when the internal constructor is used directly, which skips the presenter
        /// update.
        /// </summary>
        private IMappingParameterPresenter _variablePropertyPresenter;

        internal CheckDefaultValueAsValidService(IMappingParameterRepository variablePropertyRepo)
        {
            _variablePropertyRepo = variablePropertyRepo;
        }

        internal static CheckDefaultValueAsValidService WithOpenedExtensionPanel(
            IMappingParameterRepository variablePropertyRepo, IMappingParameterPresenter presenter)
        {
            return new CheckDefaultValueAsValidService(variablePropertyRepo) { _variablePropertyPresenter = presenter };
        }

        public void Check(object defaultValue, Guid variableInfoUId)
        {
            // A variable with no stored mapping parameters is not checked at all.
            var var = _variablePropertyRepo.LoadByVariableUniqueId(variableInfoUId);
            if (var == null)
            {
                return;
            }

            // Example: with minimum 0, maximum 10 and default 15, this check passes and the
            // maximum check throws.
            if (IsMinValueMoreDefault(defaultValue, var.MinValue))
            {
                throw new ArgumentException(Resources.DefaultValueLessMinimum);
            }

            if (IsMaxValueLessDefault(defaultValue, var.MaxValue))
            {
                throw new ArgumentException(Resources.DefaultValueMoreMaximum);
            }      

            _variablePropertyPresenter?.UpdateMinAndMaxValueByDefault();
        }

        private static bool IsMinValueMoreDefault(object defaultValue, object min)
        {
            // A default that is not IComparable always passes.
            return defaultValue is IComparable comparer && comparer.CompareTo(min) < 0;      
        }

        private static bool IsMaxValueLessDefault(object defaultValue, object max)
        {
            // A null maximum means no upper limit, so any default passes this check.
            return max != null && defaultValue is IComparable comparer && comparer.CompareTo(max) > 0;   }
    }
}
