namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Выбирает фабрику компиляторов проекта по версии контейнеров устройства.
    /// </summary>
    internal sealed class CompilerFactoryProvider
    {
    }
}
