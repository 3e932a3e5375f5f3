using Nevron.GraphicsCore;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

/// <summary>
/// isIn selects the input form of the variable element over the output form. Writing and reading,
/// local and network, each have their own factory method.
/// </summary>
public interface IVariableElementFactory
{
    /// <summary>
    /// создать элемент по переменной
    /// </summary>
    /// <param name="info">информация о переменной</param>
    /// <param name="isIn">входящая переменная</param>
    /// <returns>элемент</returns>
    Element CreateElementByVariableInfo(BaseVariableInfo info, bool isIn);

    /// <summary>
    /// создать элемент записи по имени переменой 
    /// </summary>
    /// <param name="variableName">имя переменной</param>
    /// <returns>элемент</returns>
    Element CreateWritingElement(string variableName);
	
    /// <summary>
    /// создать элемент чтения по имени переменной
    /// </summary>
    /// <param name="variableName">имя переменной</param>
    /// <returns>элемент</returns>
    Element CreateReadingElement(string variableName);

    /// <summary>
    /// создать элемент записи в сеть по имени переменой 
    /// </summary>
    /// <param name="variableName">имя переменной</param>
    /// <returns>элемент</returns>
    Element CreateWritingNetworkElement(string variableName);
	
    /// <summary>
    /// создать элемент чтения из сети по имени переменной
    /// </summary>
    /// <param name="variableName">имя переменной</param>
    /// <returns>элемент</returns>
    Element CreateReadingNetworkElement(string variableName);

    /// <summary>
    /// создать элемент по информации о переменной
    /// </summary>
    /// <param name="variable">информация о переменной</param>
    /// <param name="isIn">входящая ли переменная</param>
    /// <param name="location">расположение элемента</param>
    /// <returns>элемент</returns>
    Element CreateVariableElement(BaseVariableInfo variable, bool isIn, NPointF location);
}
