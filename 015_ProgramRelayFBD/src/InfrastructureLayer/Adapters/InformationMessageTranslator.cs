/*
 * Converts an information-message DTO into the application's message item, copying all fields and
 * shortening over-long text.
 */
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public class InformationMessageTranslator
    {
        private const int MaxMessageLength = 256;

        internal InformationMessageItem To(InformationMessageItemDto dto)
        {
            // Text longer than 256 chars is cut to its first 255. For example, a 300-char message
            // becomes Remove(255, 45), which leaves 255 chars. A message of exactly 256 chars is
            // kept whole.
            string message = dto.Message.Length > MaxMessageLength
                ? dto.Message.Remove(MaxMessageLength - 1, dto.Message.Length - MaxMessageLength + 1)
                : dto.Message;


            return new InformationMessageItem(dto.Uid, dto.Order, message, dto.NameLink, dto.Link,
                dto.MessageTime);
        }
    }
}
