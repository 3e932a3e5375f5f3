namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Определяет возможность разбиения массива на доступные сегментации сегменты,
/// приходящие в 1 команду дебага при ограничениях в размере выделенного буфера.  
/// </summary>
public interface IArrayCommandSegmentationService
{
    /// <summary>
    /// Определить наибольший размер сегмента, исходя из ограничений. 
    /// </summary>
    ///
    /// <param name="remainingElementsCount">
    /// Число оставшихся необработанных элементов
    /// </param>
    ///
    /// <param name="layout">
    /// Стековая сигнатура, используемая для расчётов
    /// </param>
    ///
    /// <returns>
    /// Возвращает наибольший возможный размер сегмента выбранный из заданных
    /// ограничений.
    /// В случае, если все ограничения допустимые, то всегда возвращается
    /// 1, как минимально возможный размер сегмента при текущих ограничениях.
    /// </returns>
    int FindLargestSegment(
        int remainingElementsCount,
        ArrayStackLayout layout);
}
