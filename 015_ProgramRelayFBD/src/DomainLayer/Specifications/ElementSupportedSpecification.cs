/*
 * Specification that accepts an element when its TypeFB equals the TypeFB of any element in the
 * supported list given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Specifications;

public class ElementSupportedSpecification : ISpecification<ItemElements>
{
  private readonly IReadOnlyList<ItemElements> _supportedElements;

  public ElementSupportedSpecification(IReadOnlyList<ItemElements> supportedElements)
  {
    // A null list throws here, so IsSatisfied can rely on the list being present. An empty list
    // makes every element unsupported.
    _supportedElements = supportedElements ?? throw new ArgumentException(nameof(supportedElements));
  }

  public bool IsSatisfied(ItemElements itemElements)
  {
    return _supportedElements.Any(item => item.TypeFB == itemElements.TypeFB);
  }
}
