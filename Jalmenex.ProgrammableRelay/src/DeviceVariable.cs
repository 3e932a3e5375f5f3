namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A variable of the program that holds one value.
    /// </summary>
    public class DeviceVariable : BaseVariable
    {
        public DeviceVariable(VariableTemplate template)
            : base(template)
        {
        }
    }
}
