/*
 * Abstract base for factories that create a BaseCompiler for a drawing view; it keeps the form and
 * device description passed at construction for subclasses to use in Create.
 */
using Nevron.Diagram.WinForm;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.Factories
{
  internal abstract class CompilerBaseFactory
  {
    protected readonly IFormView _formMain;
    protected readonly DeviceDescription _deviceDescription;
    internal abstract BaseCompiler Create(NDrawingView view,bool isUpdatesIndicators = true);

    protected CompilerBaseFactory(IFormView formMain, DeviceDescription deviceDescription)
    {
      _formMain = formMain;
      _deviceDescription = deviceDescription;
    }
  
  }
}
