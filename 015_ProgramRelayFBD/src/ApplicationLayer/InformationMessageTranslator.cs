/*
 * Converts a received information message record into the application's message item, cutting the
 * message text to at most 256 characters.
 */
using ProgramRelayFBD.ApplicationLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer;

public class InformationMessageTranslator
{
    private const int MaxMessageLength = 256;

    internal InformationMessageItem To(InformationMessageItemDto dto)
    {
        // For example, a 300-character message keeps its first 256 characters and drops the last
        // 44.
        var message = dto.Message.Length > MaxMessageLength
            ? dto.Message.Remove(MaxMessageLength, dto.Message.Length - MaxMessageLength)
            : dto.Message;

        return new InformationMessageItem(dto.Uid, dto.Order, message, dto.NameLink, dto.Link, dto.MessageTime);
    }
}
