/*
 * Base for simulation intermediate results; CompareTo orders them by operation time, so sorting
 * puts the shortest first.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
  public abstract class IntermediateResultBase : IComparable<IntermediateResultBase>
  {
    internal bool IsControlPoint
    {
      get => _isControlPoint;
      set => _isControlPoint = value;
    }

    /// <summary>
    /// Protected field behind IsControlPoint, so derived classes can set it directly.
    /// </summary>
    protected bool _isControlPoint;

    internal abstract bool ExistIntermediateResults(uint timeStep, out uint time);

    internal abstract TimeSpan GetOperationTime();

    public int CompareTo(IntermediateResultBase other)
    {
      var d1 = GetOperationTime();
      var d2 = other.GetOperationTime();
      return d1.CompareTo(d2);
    }
  }
}
