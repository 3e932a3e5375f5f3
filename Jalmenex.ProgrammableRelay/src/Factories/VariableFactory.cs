using System.Linq;

namespace Jalmenex.ProgrammableRelay.Factories
{
    /// <summary>
    /// Makes the variable of the program that a template describes.
    /// </summary>
    public class VariableFactory
    {
        public virtual BaseVariable Create(VariableTemplate template)
        {
            if (template is VariableArrayTemplate arrayTemplate)
            {
                return new DeviceArrayVariable(arrayTemplate, arrayTemplate.Elements.Select(item => new ArrayElementVariable(item)));
            }

            return new DeviceVariable(template);
        }
    }
}
