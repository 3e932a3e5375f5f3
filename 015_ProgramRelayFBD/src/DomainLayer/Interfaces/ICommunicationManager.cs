using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

/// <summary>
/// Holds the Modbus link to the simulator. CurrentCommunication is meaningful only while
/// IsConnected is true.
/// </summary>
internal interface ICommunicationManager
{
    /// <summary>
    /// Текущее соединение
    /// </summary>
    ModbusMaster CurrentCommunication { get; }
    
    /// <summary>
    /// Признак наличия соединения
    /// </summary>
    bool IsConnected { get;}
    
    /// <summary>
    /// Попытка подключиться к Simulator
    /// </summary>
    bool TryConnect();

    /// <summary>
    /// попытка подключиться к Simulator с возможностью отменить попытку 
    /// </summary>
    /// <param name="token">токен для отмены попытки</param>
    Task<bool> TryConnect(CancellationToken token);
    
    /// <summary>
    /// Разорвать соединение
    /// </summary>
    void Disconnect();
}
