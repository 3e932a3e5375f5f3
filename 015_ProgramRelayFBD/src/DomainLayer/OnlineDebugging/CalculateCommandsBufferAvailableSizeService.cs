/*
 * Computes free command buffer space as the configured buffer size minus the packed byte length of
 * every user program command except plain and array reading commands.
 */
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

public class CalculateCommandsBufferAvailableSizeService :
    ICalculateCommandsBufferAvailableSizeService
{
    private readonly ICollectProgramCommand _collectProgramCommand;
    private readonly OrderByCommandsCategoryService _orderCommandsService;
    private readonly ushort _commandBufferSize;

    public CalculateCommandsBufferAvailableSizeService(
        ICollectProgramCommand collectProgramCommand,
        OrderByCommandsCategoryService orderCommandsService,
        ushort commandBufferSize)
    {
        _collectProgramCommand =
            collectProgramCommand ?? throw new ArgumentNullException(nameof(collectProgramCommand));
        _orderCommandsService =
            orderCommandsService ?? throw new ArgumentNullException(nameof(orderCommandsService));
        _commandBufferSize = commandBufferSize;
    }

    public int Calculate()
    {
        var commands = _collectProgramCommand.GetAllUserProgramCommands()
            .Where(command => command is not (ProgramStackReadingCommand or ProgramStackArrayReadingCommand));

        var buffferSize = _orderCommandsService
            .OrderCommands(commands)
            .Sum(command => command.Pack().Count());

        // The result is not clamped, so it goes negative when those commands exceed the buffer;
        // for example, a 256-byte buffer with 300 bytes of commands gives -44.
        var result = _commandBufferSize - buffferSize;

        return result;
    }
}
