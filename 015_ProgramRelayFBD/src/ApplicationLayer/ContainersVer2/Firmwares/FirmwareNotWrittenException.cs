using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Firmwares;

/// <summary>
/// Исключение, указывающее, что прошивка в устройство не была загружена
/// </summary>
public class FirmwareNotWrittenException : Exception
{

    /// <summary>
    /// Конструктор
    /// </summary>
    public FirmwareNotWrittenException()
    {
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="message">Сообщение об ошибке</param>
    public FirmwareNotWrittenException(string? message) : base(message)
    {
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="message">Сообщение об ошибке</param>
    /// <param name="inner">Внутреннее исключение</param>
    public FirmwareNotWrittenException(string? message, Exception inner) : base(message, inner)
    {
    }
}
