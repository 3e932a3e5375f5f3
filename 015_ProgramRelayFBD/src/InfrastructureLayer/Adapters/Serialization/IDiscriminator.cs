namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    /// <summary>
    /// Implemented by store models to expose their type code as an int.
    /// </summary>
    public interface IDiscriminator
    {
        int Discriminator { get; }
    }

    /// <summary>
    /// Stored codes pick the concrete document type when reading; members must keep their order and
    /// values or saved files will be read as other types.
    /// </summary>
    public enum DocumentDiscriminator
    {
        /// <summary>
        /// Zero marks a missing or unset code in stored data.
        /// </summary>
        None = 0,
        Project,
        Macro,
        Screen,
        EncryptedMacro
    }

    /// <summary>
    /// Codes of stored primitive shapes; same rule: only append new members.
    /// </summary>
    public enum PrimitiveDiscriminator
    {
        None = 0,
        CustomPath,
        Text,
        PinLine,
        Line,
        AutoText,
        EllipsePath,
        EllipseText,
        RectanglePath,
        PolygonPath
    }

    /// <summary>
    /// Codes of stored element models, numbered in declaration order from zero upward.
    /// </summary>
    public enum ElementDiscriminator
    {
        /// <summary>
        /// Inserting or reordering members shifts every later code and breaks reading of existing
        /// projects; add new kinds at the end.
        /// </summary>
        None = 0,
        /// <summary>
        /// Переменная. Серий не присутствует.
        /// </summary>
        ElementVariable,
        /// <summary>
        /// Вход блока исполняемого кода (прямоугольный). Серия есть.
        /// </summary>
        InputDynamic,
        /// <summary>
        /// Выход блока исполняемого кода (прямоугольный). Серия есть.
        /// </summary>
        OutputDynamic,
        /// <summary>
        /// Дискретный вход (прямоугольный). Серий не присутствует.
        /// </summary>
        ElementInput,
        /// <summary>
        /// Аналоговый вход (прямоугольный). Серий не присутствует.
        /// </summary>
        ElementAnalogInput,
        /// <summary>
        /// Аналоговый выход (прямоугольный). Серий не присутствует.
        /// </summary>
        ElementAnalogOutput,
        /// <summary>
        /// Блок задания переменной (модификация прямоугольника). Серий не присутствует. API (false).
        /// </summary>
        ElementVarStore,
        /// <summary>
        /// Дискретный выход (прямоугольный). Серий не присутствует.
        /// </summary>
        ElementOutput,
        /// <summary>
        /// Блок мигания. Серий не присутствует. API (false).
        /// </summary>
        ElementBlink,
        /// <summary>
        /// ФБ формирования задержки на выкл. Серий не присутствует. API (true).
        /// </summary>
        ElementTof,
        /// <summary>
        /// ФБ генератора импульсов заданной длительности. Серий не присутствует. API (true).
        /// </summary>
        ElementTp,
        /// <summary>
        /// ФБ формирования задержки на вкл. Серий не присутствует. API (true).
        /// </summary>
        ElementTon,
        /// <summary>
        /// ФБ формирования переднего фронта входного сигнала. Серий не присутствует. API (true).
        /// </summary>
        ElementRtrig,
        /// <summary>
        /// ФБ формирования заднего фронта входного сигнала. Серий не присутствует. API (true).
        /// </summary>
        ElementFtrig,
        /// <summary>
        /// ФБ RS-триггер. Серий не присутствует. API (true).
        /// </summary>
        ElementRs,
        /// <summary>
        /// ФБ SR-триггер. Серий не присутствует. API (true).
        /// </summary>
        ElementSr,
        /// <summary>
        /// ФБ D-триггер. Серий не присутствует. API (true).
        /// </summary>
        ElementDtrig,
        /// <summary>
        /// ФБ логических функций. Серий не присутствует. API (true).
        /// </summary>
        ElementLogic,
        /// <summary>
        /// ФБ арифметических функций. Серий не присутствует. API (true).
        /// </summary>
        ElementAriphmetic,
        /// <summary>
        /// ФБ функций поразрядных логических операций. Серий не присутствует. API (true).
        /// </summary>
        ElementBitFunction,
        /// <summary>
        /// ФБ функций сравнения значения. Серий не присутствует. API (true).
        /// </summary>
        ElementCompare,
        /// <summary>
        /// ФБ элемента выбора для выхода с фиксированным числом входов. Серий не присутствует. API (false).
        /// </summary>
        ElementFSel,
        /// <summary>
        /// ФБ функции сдвига и циклического сдвига. Серий не присутствует. API (true).
        /// </summary>
        ElementShift,
        /// <summary>
        /// ФБ преобразования. Серий не присутствует. API (false).
        /// </summary>
        ElementConvertation,
        /// <summary>
        /// Счетчик - двунаправленный.
        /// </summary>
        ElementCounterCt,
        /// <summary>
        /// Stored code of the count-up counter; it sits directly after the bidirectional counter.
        /// </summary>
        ElementCounterCtu,
        /// <summary>
        /// ФБ таймера абсолютного. Серий не присутствует. API (false).
        /// </summary>
        ElementClock,
        /// <summary>
        /// ФБ таймера недельного. Серий не присутствует. API (false).
        /// </summary>
        ElementClockWeek,
        /// <summary>
        /// ФБ формирующий константу. Серий не присутствует. API (false).
        /// </summary>
        ElementConstant,
        /// <summary>
        /// ФБ ПИД-регулятора. Серий не присутствует. API (false).
        /// </summary>
        PidElement,
        /// <summary>
        /// ФБ ПИД-регулятора с разделением накладываемых сигналов. Серий не присутствует. API (false).
        /// </summary>
        PidRegElement,
        /// <summary>
        /// ФБ загрузки пользовательской функции. Серий не присутствует. API (false).
        /// </summary>
        ElementLoadFb,
        /// <summary>
        /// ФБ чтения по сети. Серий не присутствует. API (false).
        /// </summary>
        ElementNetReading,
        /// <summary>
        /// ФБ записи по сети. Серий не присутствует. API (false).
        /// </summary>
        ElementNetWriting,
        /// <summary>
        /// Входной элемент модуля. Серий не присутствует.
        /// </summary>
        ModuleInputElement,
        /// <summary>
        /// Выходной элемент модуля. Серий не присутствует.
        /// </summary>
        ModuleOutputElement,
        /// <summary>
        /// Макрос. Серий есть.
        /// </summary>
        ElementMacro,
        /// <summary>
        /// Вход макроса. Серий не присутствует.
        /// </summary>
        MacroInput,
        /// <summary>
        /// Выход макроса. Серий не присутствует.
        /// </summary>
        MacroOutput,
        /// <summary>
        /// Пользовательская функция. Серий есть.
        /// </summary>
        StFunctionElement,
        /// <summary>
        /// Функциональный блок. Серий есть.
        /// </summary>
        StFunctionBlockElement
    }
}
