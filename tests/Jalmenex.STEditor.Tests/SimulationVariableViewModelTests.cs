/*
 * Checks that variable view models pass user values and fixation to the shared update service,
 * keyed by unit, by variable name and, for arrays, by element index. It also checks that a fixed
 * value ignores readings from the simulation.
 */
using System;
using Jalmenex.STEditor.ApplicationLayer.Simulation;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels;
using Xunit;

namespace Jalmenex.STEditor.Tests
{
    public class SimulationVariableViewModelTests
    {
        [Fact]
        public void UserValue_GoesToTheUpdateService()
        {
            var service = new UpdateSimulationVariableService();
            var single = new UdintVariableViewModel("unit", "n", service, 3);
            var array = new RealArrayVariableViewModel("unit", "r", service, "r", "array[1..3] of real", new[] { 0f, 0f, 0f }, 1);

            single.UserValue = 42;
            array.UpdateElementValueByIndex(2.5f, 1);

            // The service keeps the value as the bytes BitConverter gives for 42 as an unsigned
            // 32-bit integer.
            Assert.Equal(BitConverter.GetBytes(42u), service.GetUserValue("unit", "n"));
            Assert.Equal(BitConverter.GetBytes(2.5f), service.GetUserValue("unit", "r", 1));
            // Only element 1 was set, so element 0 has no user value.
            Assert.Null(service.GetUserValue("unit", "r", 0));
            Assert.Equal((VariableState.ChangedByUser, "42"), (single.State, single.DisplayedValue));
        }

        [Fact]
        public void FixedValue_StaysFixed()
        {
            var service = new UpdateSimulationVariableService();
            var single = new UdintVariableViewModel("unit", "n", service, 3) { UserValue = 5, IsFixed = true };
            var array = new BooleanArrayVariableViewModel("unit", "b", service, "b", "array[0..2] of bool", new[] { false, false, false }, 0);

            // While the value is fixed, the reading 9 is not taken and the value stays at the
            // user's 5.
            single.UpdateDisplayedValue(BitConverter.GetBytes(9u));
            array.UpdateElementFixation(true, 1);
            // Fixing one of three elements makes the array partly fixed.
            Assert.Equal(VariableState.PartiallyFixed, array.State);
            // Fixing the whole array fixes each of its elements 0 to 2 in the service.
            array.IsFixed = true;

            Assert.Equal((5u, VariableState.Fixed), (single.Value, single.State));
            Assert.True(service.IsFixed("unit", "n"));
            Assert.True(array.IsFixed);
            Assert.Equal(new[] { true, true, true }, new[] { service.IsFixed("unit", "b", 0), service.IsFixed("unit", "b", 1), service.IsFixed("unit", "b", 2) });

            single.IsFixed = false;
            // Once the value is unfixed, the same reading of 9 replaces it.
            single.UpdateDisplayedValue(BitConverter.GetBytes(9u));
            Assert.Equal(9u, single.Value);
        }
    }
}
