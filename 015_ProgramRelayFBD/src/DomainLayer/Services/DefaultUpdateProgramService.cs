using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.Services
{
    /// <summary>
    /// Передает документу проекта службу главного окна, которая пересобирает программу после
    /// изменений; без окна (например, при открытии проекта без главного окна) изменения никуда не
    /// передаются.
    /// </summary>
    public sealed class DefaultUpdateProgramService : IUpdateUserProgramService
    {
        private readonly IUpdateUserProgramService _updateUserProgramService;

        public DefaultUpdateProgramService(IUpdateUserProgramService updateUserProgramService)
        {
            _updateUserProgramService = updateUserProgramService;
        }

        public void SetNeedUpdateProgram()
        {
            _updateUserProgramService?.SetNeedUpdateProgram();
        }

        public Task CancelUpdateProgram()
        {
            return _updateUserProgramService?.CancelUpdateProgram() ?? Task.FromResult(true);
        }
    }
}
