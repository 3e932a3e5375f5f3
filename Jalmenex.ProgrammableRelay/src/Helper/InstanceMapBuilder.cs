namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// Lays the variables of the function block instances out in the RAM of the device, one
    /// instance after another.
    /// </summary>
    public sealed class InstanceMapBuilder
    {
        public void Place(FunctionalBlockInstance instance, BaseMemoryManager memoryManager)
        {
            foreach (var variable in instance.GetVariables())
            {
                variable.Address = memoryManager.Allocate(StorageType.Ram, Architecture.SizeOf(variable.Template));
            }
        }
    }
}
