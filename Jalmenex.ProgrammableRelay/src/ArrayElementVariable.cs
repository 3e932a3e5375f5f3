namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An element of an array variable of the program.
    /// </summary>
    public class ArrayElementVariable : BaseVariable
    {
        public ArrayElementVariable(VariableTemplate template)
            : base(template)
        {
        }
    }
}
