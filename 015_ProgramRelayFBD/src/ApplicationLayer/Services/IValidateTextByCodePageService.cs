/*
 * Declares a void Validate for a string; because it returns nothing, the outcome cannot be read
 * from its return value.
 */
namespace ProgramRelayFBD.ApplicationLayer.Services;

public interface IValidateTextByCodePageService
{
    void Validate(string text);
}
