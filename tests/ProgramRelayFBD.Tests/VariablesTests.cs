/*
 * Checks that ContainerChanges.ConcatenateFrom merges entries from other containers into a target,
 * and that a VariableReferenceFromContainer binds to one variable at a time and still matches its
 * parameter after a rename and a snapshot round trip. Each reference test builds its reference
 * with the Reference helper.
 */
using System;
using System.Linq;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class VariablesTests
    {
        /// <summary>
        /// Builds a read reference to parameter 42 of container "logic" under "Inputs-&gt;DI1",
        /// with a new Guid for each call.
        /// </summary>
        private static VariableReferenceFromContainer Reference(string parameterName) =>
            new VariableReferenceFromContainer(
                new ParameterThatLinkedWithVariable(new ParameterPath(parameterName, "logic", "Inputs->DI1"), 42),
                Guid.NewGuid(), ReferenceAction.Read, null, null, 2);

        [Fact]
        public void ContainerChanges_ConcatenateFrom_KeepsOwnValueOfAPropertyAndAddsTheOthers()
        {
            var target = new ContainerChanges("logic", new[] { new DescriptionNodeValue(1, "M0x06", "5") });
            // Source has one entry that conflicts with the target, (1, M0x06), and two that the
            // target lacks.
            var source = new ContainerChanges("old", new[]
            {
                new DescriptionNodeValue(1, "M0x06", "7"),
                new DescriptionNodeValue(1, "M0x07", "0"),
                new DescriptionNodeValue(2, "M0x06", "9"),
            });

            var result = target.ConcatenateFrom(new[] { source }).GetValues().ToList();

            // The merged result keeps the target's container name, not "old".
            Assert.Equal("logic", target.ConcatenateFrom(new[] { source }).ContainerName);
            // Three entries: the conflicting pair collapses into one, and both source-only entries
            // are added. Entries are therefore matched on parameter id and property name together.
            Assert.Equal(3, result.Count);
            Assert.Equal("5", result.Single(item => item.ParameterId == 1 && item.PropertyName == "M0x06").Value);
            Assert.Equal("9", result.Single(item => item.ParameterId == 2).Value);
        }

        [Fact]
        public void ReferenceFromContainer_BindsToOneVariableAtATime()
        {
            var reference = Reference("Filter");
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();

            reference.OnAddedToVariable(first);

            // While bound to first, binding another variable throws, and so does unbinding a
            // variable that is not the bound one.
            Assert.Throws<InvalidOperationException>(() => reference.OnAddedToVariable(second));
            Assert.Throws<InvalidOperationException>(() => reference.OnRemovedFromVariable(second));
            reference.OnRemovedFromVariable(first);
            // Rebinding works only after the current binding is removed.
            reference.OnAddedToVariable(second);
            Assert.Equal(second, reference.BindingVariableUniqueId);
        }

        [Fact]
        public void ReferenceFromContainer_FindsItsParameterAfterRenameAndThroughItsSnapshot()
        {
            var reference = Reference("Filter");
            reference.OnAddedToVariable(Guid.NewGuid());
            reference.ChangeParameterName("Input filter");

            var restored = VariableReferenceFromContainer.FromSnapshot(reference.CreateSnapshotVer2(), null, null);

            var sameParameter = new ParameterThatLinkedWithVariable(new ParameterPath("Filter", "logic", "Inputs->DI1"), 42);
            // The name "Filter" still matches after the rename, and id 43 does not. Matching
            // therefore follows the parameter id, not the current name.
            Assert.True(reference.EqualsTarget(sameParameter));
            Assert.True(restored.EqualsTarget(sameParameter));
            // The snapshot carries the new name, and the full path joins path and name with "->".
            Assert.Equal("Inputs->DI1->Input filter", restored.Parameter.GetFullPath());
            Assert.False(restored.EqualsTarget(new ParameterThatLinkedWithVariable(new ParameterPath("Filter", "logic", "Inputs->DI1"), 43)));
        }
    }
}
