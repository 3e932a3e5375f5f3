/*
 * Handles dropping a variable onto a STORE element when that variable, or its parent array, is
 * already written by another element. TryRebindVariable returns NotHandled when no rebind applies
 * and HandledWithoutChanges when ElementStoreService refuses. Otherwise it snapshots the group's
 * bindings, lets StoreVariableRebindService bind the element, and returns the before and after
 * snapshots. StoreVariableRebindService can also clear a group's bindings and restore them from a
 * snapshot. An array element variable is grouped under its parent array. The group's bindings are
 * the array's writing element plus each writing array element bound to a non-empty variable.
 */
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

internal sealed class StoreVariableDragDropRebindService : IStoreVariableDragDropRebindService
{
    private readonly ElementStoreService _elementStoreService;
    private readonly StoreVariableRebindService _storeVariableRebindService;

    public StoreVariableDragDropRebindService(ElementStoreService elementStoreService, StoreVariableRebindService storeVariableRebindService)
    {
        _elementStoreService = elementStoreService ?? throw new ArgumentNullException(nameof(elementStoreService));
        _storeVariableRebindService = storeVariableRebindService ?? throw new ArgumentNullException(nameof(storeVariableRebindService));
    }

    public StoreVariableRebindResult TryRebindVariable(Element element, BaseVariableInfo variableInfo)
    {
        // Declines when the element is not a STORE block or no other element writes the group,
        // leaving the drop to other handling.
        if (!RequiresStoreVariableRebind(element, variableInfo))
        {
            return StoreVariableRebindResult.NotHandled();
        }

        // A rebind applies but the store service refuses it, so the result is handled with nothing
        // to record.
        if (!_elementStoreService.CanChangeVariableDescriptor(element, variableInfo))
        {
            return StoreVariableRebindResult.HandledWithoutChanges();
        }

        // The old snapshot must be taken before ApplyStoreVariableRebind changes the group's
        // writers.
        var oldState = CreateGroupSnapshot(variableInfo);
        _storeVariableRebindService.ApplyStoreVariableRebind(element, variableInfo);
        return StoreVariableRebindResult.HandledWithChange(
            new StoreVariableRebindChange(oldState, CreateGroupSnapshot(variableInfo)));
    }

    private static bool RequiresStoreVariableRebind(Element element, BaseVariableInfo variableInfo)
    {
        // Null elements, non-STORE elements and a null variable all return false.
        if (element?.TypeFB != Jalmenex.ProgrammableRelay.FB.STORE || variableInfo is null)
        {
            return false;
        }

        // A rebind is needed only if some current writer differs from this element. For example,
        // if the only writer is this same element, nothing is rebound.
        return GetCurrentBindings(variableInfo).Any(binding => !ReferenceEquals(binding.Element, element));
    }

    private static StoreVariableRebindGroupSnapshot CreateGroupSnapshot(BaseVariableInfo variableInfo)
    {
        return new StoreVariableRebindGroupSnapshot(GetGroupVariableInfo(variableInfo), GetCurrentBindings(variableInfo));
    }

    /// <summary>
    /// An array element variable is grouped under its parent array, so one rebind touches the whole
    /// array's writers.
    /// </summary>
    private static BaseVariableInfo GetGroupVariableInfo(BaseVariableInfo variableInfo)
    {
        return variableInfo is ArrayElementVariableInfo arrayElementVariableInfo
            ? arrayElementVariableInfo.Parent
            : variableInfo;
    }

    /// <summary>
    /// Lazy iterator: bindings are read from the variable when enumerated, not when this method is
    /// called.
    /// </summary>
    private static IEnumerable<StoreVariableBindingSnapshot> GetCurrentBindings(BaseVariableInfo variableInfo)
    {
        var groupVariableInfo = GetGroupVariableInfo(variableInfo);
        if (groupVariableInfo is ArrayVariableInfo arrayVariableInfo)
        {
            if (arrayVariableInfo.WritingElement is not null)
            {
                yield return new StoreVariableBindingSnapshot(arrayVariableInfo, arrayVariableInfo.WritingElement);
            }

            foreach (var writingArrayElement in arrayVariableInfo.WritingArrayElements)
            {
                var boundVariable = GetBoundVariable(writingArrayElement);
                // Writing array elements bound to no variable or to an empty one are left out of
                // the group.
                if (boundVariable is not null && !boundVariable.IsEmpty)
                {
                    yield return new StoreVariableBindingSnapshot(boundVariable, writingArrayElement);
                }
            }

            yield break;
        }

        // The null-conditional also covers a null group, which yields no bindings.
        if (groupVariableInfo?.WritingElement is not null)
        {
            yield return new StoreVariableBindingSnapshot(groupVariableInfo, groupVariableInfo.WritingElement);
        }
    }

    /// <summary>
    /// Returns null for non-STORE elements and for STORE elements with no variable descriptor;
    /// SingleOrDefault throws if there is more than one.
    /// </summary>
    private static BaseVariableInfo? GetBoundVariable(Element element)
    {
        return element is ElementVarSTORE storeElement
            ? storeElement.GetVariableDescriptors().OfType<BaseVariableInfo>().SingleOrDefault()
            : null;
    }
}

/// <summary>
/// Result with three states: not handled, handled with nothing to record, or handled with a
/// recorded before/after change.
/// </summary>
internal sealed class StoreVariableRebindResult
{
    public bool IsHandled { get; }
    public StoreVariableRebindChange? RebindChange { get; }

    private StoreVariableRebindResult(bool isHandled, StoreVariableRebindChange? rebindChange)
    {
        IsHandled = isHandled;
        RebindChange = rebindChange;
    }

    public static StoreVariableRebindResult NotHandled()
    {
        return new StoreVariableRebindResult(false, null);
    }

    public static StoreVariableRebindResult HandledWithoutChanges()
    {
        return new StoreVariableRebindResult(true, null);
    }

    /// <summary>
    /// A null change throws, so a result built here always carries a change.
    /// </summary>
    public static StoreVariableRebindResult HandledWithChange(StoreVariableRebindChange rebindChange)
    {
        return rebindChange is null
            ? throw new ArgumentNullException(nameof(rebindChange))
            : new StoreVariableRebindResult(true, rebindChange);
    }
}

internal sealed class StoreVariableRebindService
{
    private readonly ElementStoreService _elementStoreService;

    public StoreVariableRebindService(ElementStoreService elementStoreService)
    {
        _elementStoreService = elementStoreService ?? throw new ArgumentNullException(nameof(elementStoreService));
    }

    /// <summary>
    /// Sets the reference on the element first, then has the store service rebind the descriptor
    /// under the element's reference property name. Elements that cannot write a variable throw.
    /// </summary>
    public void ApplyStoreVariableRebind(Element element, BaseVariableInfo variableInfo)
    {
        if (element is not IWritingVariableReferenceElement writingVariableReferenceElement)
        {
            throw new InvalidOperationException("Special binding is supported only for output variables");
        }

        writingVariableReferenceElement.SetVariableReference(variableInfo);
        _elementStoreService.RebindVariableDescriptorWithElement(variableInfo, element, writingVariableReferenceElement.GetVariableReferencePropertyName());
    }

    public void ClearStoreVariableRebindGroup(BaseVariableInfo rebindGroupVariableInfo)
    {
        // Bindings are copied with ToArray before reverting, because each revert may change the
        // writers the lazy enumeration reads.
        foreach (var binding in GetCurrentBindings(rebindGroupVariableInfo).ToArray())
        {
            RevertStoreVariableRebind(binding.VariableInfo, binding.Element);
        }
    }

    public void RestoreStoreVariableRebindGroup(StoreVariableRebindGroupSnapshot snapshot)
    {
        if (snapshot == null)
        {
            throw new ArgumentNullException(nameof(snapshot));
        }

        // Restores each binding in snapshot order and does not clear bindings absent from the
        // snapshot; callers needing an exact state can call ClearStoreVariableRebindGroup first.
        foreach (var binding in snapshot.Bindings)
        {
            RestoreStoreVariableBinding(binding.Element, binding.VariableInfo);
        }
    }

    /// <summary>
    /// Unlike ApplyStoreVariableRebind, this rebuilds the binding directly without the store
    /// service. It sets the reference, titles the element with the variable name, registers the
    /// element as writer and makes its ports non-floating.
    /// </summary>
    private static void RestoreStoreVariableBinding(Element element, BaseVariableInfo variableInfo)
    {
        if (element is not IWritingVariableReferenceElement writingVariableReferenceElement)
        {
            throw new InvalidOperationException("Special binding is supported only for output variables");
        }

        writingVariableReferenceElement.SetVariableReference(variableInfo);
        element.Title = variableInfo.NameVariable;
        variableInfo.SetWritingElement(element, writingVariableReferenceElement.GetVariableReferencePropertyName());
        element.MakePortsAsNonFloating();
    }

    private static void RevertStoreVariableRebind(BaseVariableInfo variableInfo, Element element)
    {
        // The writer entry is removed only if the variable references this element, but the
        // element's reference is reset whenever the element supports it.
        if (variableInfo.GetReferences().Any(item => item.EqualsTarget(element)))
        {
            variableInfo.RemoveWritingVariable(element);
        }

        if (element is IWritingVariableReferenceElement writingVariableReferenceElement)
        {
            writingVariableReferenceElement.ResetVariableReference();
        }
    }

    /// <summary>
    /// Takes the group variable directly, so callers must pass the parent array rather than an
    /// array element; a null group yields nothing.
    /// </summary>
    private static IEnumerable<StoreVariableBindingSnapshot> GetCurrentBindings(BaseVariableInfo? rebindGroupVariableInfo)
    {
        if (rebindGroupVariableInfo is null)
        {
            yield break;
        }

        if (rebindGroupVariableInfo is ArrayVariableInfo arrayVariableInfo)
        {
            if (arrayVariableInfo.WritingElement is not null)
            {
                yield return new StoreVariableBindingSnapshot(arrayVariableInfo, arrayVariableInfo.WritingElement);
            }

            foreach (var writingArrayElement in arrayVariableInfo.WritingArrayElements)
            {
                var boundVariable = GetBoundVariable(writingArrayElement);
                if (boundVariable is not null && !boundVariable.IsEmpty)
                {
                    yield return new StoreVariableBindingSnapshot(boundVariable, writingArrayElement);
                }
            }

            yield break;
        }

        if (rebindGroupVariableInfo.WritingElement is not null)
        {
            yield return new StoreVariableBindingSnapshot(rebindGroupVariableInfo, rebindGroupVariableInfo.WritingElement);
        }
    }

    private static BaseVariableInfo? GetBoundVariable(Element element)
    {
        return element is ElementVarSTORE storeElement
            ? storeElement.GetVariableDescriptors().OfType<BaseVariableInfo>().SingleOrDefault()
            : null;
    }
}
