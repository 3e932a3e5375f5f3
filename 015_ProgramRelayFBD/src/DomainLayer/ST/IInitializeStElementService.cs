using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ST;

/// <summary>
/// Интерфейс сервиса для первичного инициализации ST-элементов
/// Инициализация переданных элементов происходит с учетом клонирования. Это значит, что изначально например для
/// каждого элемента типа StFunctionBlockElement будет создано описание FunctionBlockDescription, которое соответствует
/// этому элементу.Однако элементы могут переиспользоваться в рамках проекта.Поэтому необходимо создать клон первичного
/// описания и сделать обновление обработанного ранее элемента.
/// </summary>
public interface IInitializeStElementService
{
    /// <summary>
    /// Инициализация описаний элементов (для функций и функциональных блоков) 
    /// </summary>
    /// <param name="elements">элементы для инициализации</param>
    void InitializeElementDesriptions(IReadOnlyCollection<Element> elements);
}
