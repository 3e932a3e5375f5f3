/*
 * Specification satisfied when an ST function block, or anything it calls directly or indirectly,
 * has an array-typed input or output. It walks the call graph through the two repositories. A
 * block checks its own pins first, then the functions and blocks whose ids it lists as nested
 * invoked elements. A function checks its pins, then its nested invoked functions. Ids that a
 * repository cannot load are skipped, and evaluation stops at the first match.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ST;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Specifications;

public class StFunctionBlockWithArrayInInputOutputSpecification : ISpecification<FunctionBlock>
{
  private readonly IFunctionRepository _functionRepository;
  private readonly IFunctionBlockRepository _functionBlockRepository;

  public StFunctionBlockWithArrayInInputOutputSpecification(
    IFunctionRepository functionRepository,
    IFunctionBlockRepository functionBlockRepository)
  {
    _functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
    _functionBlockRepository =
      functionBlockRepository ?? throw new ArgumentNullException(nameof(functionBlockRepository));
  }

  public bool IsSatisfied(FunctionBlock entity)
  {
    return IsFunctionBlockWithNestedInvokedElementsSatisfied(entity);
  }

  /// <summary>
  /// The same id list is looked up in both repositories. For ids [a, b], a and b are first loaded
  /// as functions; only when neither qualifies are a and b loaded again as blocks.
  /// </summary>
  private bool IsFunctionBlockWithNestedInvokedElementsSatisfied(FunctionBlock functionBlock)
  {
    return IsFunctionBlockSatisfied(functionBlock)
           || LoadFunctionsById(functionBlock.NestedInvokedElements).Any(IsFunctionWithNestedInvokedElementsSatisfied)
           || LoadFunctionBlocksById(functionBlock.NestedInvokedElements).Any(IsFunctionBlockWithNestedInvokedElementsSatisfied);
  }

  /// <summary>
  /// Functions recurse only into nested functions, never into blocks.
  /// </summary>
  private bool IsFunctionWithNestedInvokedElementsSatisfied(Function function)
  {
    return IsFunctionSatisfied(function)
           || LoadFunctionsById(function.NestedInvokedFunctions).Any(IsFunctionWithNestedInvokedElementsSatisfied);
  }

  /// <summary>
  /// Loading is lazy: each repository call happens as Any enumerates, so loading stops once a match
  /// is found. Nulls returned by the repository are filtered out.
  /// </summary>
  private IEnumerable<Function?> LoadFunctionsById(IEnumerable<Guid> elementsIds)
  {
     return elementsIds.Select(elementId => _functionRepository.LoadByUniqueId(elementId)).Where(function => function != null);
  }

  private IEnumerable<FunctionBlock?> LoadFunctionBlocksById(IEnumerable<Guid> elementsIds)
  {
     return elementsIds.Select(elementId => _functionBlockRepository.LoadByUniqueId(elementId)).Where(functionBlock => functionBlock != null);
  }

  /// <summary>
  /// A pin counts as an array when it has at least one array range. The single output is checked
  /// only when no input qualifies.
  /// </summary>
  private static bool IsFunctionSatisfied(Function function)
  {
    return function.GetInputs().Any(input => input.ArrayRanges.Any())
           || function.Output.ArrayRanges.Any();
  }

  /// <summary>
  /// Outputs are scanned only when no input has array ranges.
  /// </summary>
  private static bool IsFunctionBlockSatisfied(FunctionBlock functionBlock)
  {
    var hasArrayInput = functionBlock.Inputs.Any(input => input.ArrayRanges.Any());

    return !hasArrayInput
           ? functionBlock.Outputs.Any(output => output.ArrayRanges.Any())
           : true;
  }
}
