/*
 * Satisfied when the document's active layer holds at least one PidRegElement node.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;

using DomainTemplates;
using System.Linq;

/// <summary>
/// Представляет спецификацию проекта, содержащего элементы ПИД-регулятора.
/// </summary>
public class ProjectWithPidRegSpecification : ISpecification<DrawingDocument>
{
    #region Implemenatation of ISpecification<DrawingDocument>

    public bool IsSatisfied(DrawingDocument entity)
    {
        // Only the active layer's nodes are checked, so elements on other layers are ignored.
        return entity.ActiveLayer.Nodes.OfType<PidRegElement>().Any();
    }
    #endregion
}
