/*
 * Compiles a drawing for simulation and records which variables the simulator must track. During
 * compilation a callback sees each element, picks the cycle time arbiter, and gathers that
 * document's elements and their variables. Afterwards, for project and macro documents only, the
 * variable repository is cleared and refilled with those variables, retained variables and array
 * elements, each mapped to its real variable in the compiled program.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using DomainTemplates.Specifications;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Project;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
  internal sealed class BuildSimulationProgramService
  {
    private readonly ISimulationVariableRepository _variableRepository;
    private readonly IExtractFromElementService _extractFromElementService;
    private readonly ISpecification<Type> _documentTypeSpecification;

    public BuildSimulationProgramService(ISimulationVariableRepository variableRepository,
      IExtractFromElementService extractFromElementService)
    {
      _variableRepository = variableRepository;
      _extractFromElementService = extractFromElementService;
      _documentTypeSpecification = new OrSpecification<Type>(ProjectDocumentTypeSpecification.Instance,
        MacroDocumentTypeSpecification.Instance);
    }

    public async Task<ProgramItem> Build(Stream stream, ICloneable document, ICollection<Element> assembledElements,
      System.Action<ICycleTimeArbiter> setArbiterWithMinCycleTime,
      DrawingSimulationService simulationService, ISimulationModeCompiler compiler,
      CancellationToken cancellationToken)
    {
      var maxTimeCycle = simulationService.MaxTimeCycle;
      ICycleTimeArbiter arbiterWithMinCycleTime = null;
      var actualVariableInfos = new List<BaseVariableInfo>();

      var programItem = await compiler.CompilingAsync(stream, cancellationToken, 
        element =>
        {
          if (element is ICycleTimeArbiter arbiter)
          {
            var cycleTime = arbiter.GetSimulatorMinCycleTime();
            // Keeps the arbiter with the smallest cycle time that is strictly below MaxTimeCycle.
            // With MaxTimeCycle 100 and arbiters giving 50, 20 and 30, the one giving 20 wins; if
            // none is under 100, the result stays null.
            if (maxTimeCycle > cycleTime)
            {
              arbiterWithMinCycleTime = arbiter;
              maxTimeCycle = cycleTime;
            }
          }

          // Elements of another drawing are skipped entirely, so they are neither collected nor
          // searched for variables. Elements with no drawing still contribute their variables.
          if (element.Drawing != null)
          {
            if (element.Drawing != document)
            {
              return;
            }

            assembledElements.Add(element);
          }

          actualVariableInfos.AddRange(_extractFromElementService.GetNonVirtualVariables(element as IVariableDescriptorContainer));
        }).WithAggregatedExceptions();

      // Called even when no arbiter was found, and then it receives null.
      setArbiterWithMinCycleTime?.Invoke(arbiterWithMinCycleTime);

      // Если документ не проекта или макроса, то результат компиляции
      // больше нам не требуется.
      if (!_documentTypeSpecification.IsSatisfied(document.GetType()))
      {
        return programItem;
      }

      _variableRepository.Clear();
      // Runs before the array step, so retained array variables also get their elements added.
      AddRetainVariables();
      AddRealVariableFromArrayElements();

      // Distinct drops descriptors that were collected more than once, such as array elements that
      // were already gathered from the elements.
      foreach (var descriptor in actualVariableInfos.Distinct())
      {
        _variableRepository.Store(descriptor, descriptor.GetRealVariable(programItem.Program));
      }

      return programItem;

      void AddRealVariableFromArrayElements()
      {
        if (!(document is DrawingDocument simulationDoc))
        {
          return;
        }

        // Collects the parents of gathered array elements whose array descriptor wasn't gathered
        // itself. For an element A[2] whose array A is absent, A's id ends up here.
        var arraysUID = actualVariableInfos.OfType<IArrayElementVariableInfo>().Select(item => item.ParentUniqueId)
          .Where(arrayId => actualVariableInfos.All(item => item.UniqueId != arrayId))
          .ToArray();

        var realArraysUID = actualVariableInfos.Where(item => item is IArrayVariableInfo)
          .Select(item => item.UniqueId);

        // For those parents and for arrays gathered directly, every element of the array is added,
        // so the whole array is tracked and not just the items in use.
        foreach (var arrayId in arraysUID
                   .Union(realArraysUID)
                   .Distinct()
                   .ToArray())
        {
          var arrayElements = simulationDoc.ManagerInfoVariables.GetArrayElements(arrayId).OfType<BaseVariableInfo>();
          actualVariableInfos.AddRange(arrayElements);
        }

        // The missing parent descriptors themselves are added last.
        actualVariableInfos.AddRange(arraysUID.Select(arrayId =>
          simulationDoc.ManagerInfoVariables.GetVariableDescriptor(arrayId) as BaseVariableInfo));
      }

      void AddRetainVariables()
      {
        if (!(document is DrawingDocument simulationDoc))
        {
          return;
        }

        // Adds retained variables not yet gathered, but only those that some element writes or
        // that are read somewhere.
        var retainVariables = simulationDoc.ManagerInfoVariables.GetVariables(item =>
            item.IsRetain && !actualVariableInfos.Contains(item) &&
            (item.HasWritingElement || item.GetReadVariables().Any()))
          .ToList();

        actualVariableInfos.AddRange(retainVariables);
      }
    }
  }
}
