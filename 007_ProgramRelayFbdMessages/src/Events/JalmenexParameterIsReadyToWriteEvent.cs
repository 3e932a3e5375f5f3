/*
 * Event carrying one controller parameter setting that is ready to be written: the same hash,
 * name, index, HasIndex and System.Type fields as the check event, but with a single string Value,
 * a failure message and a WritingChecking flag.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    ///     Событие. Настройка параметра контроллера готова к записи.
    /// </summary>
    public class JalmenexParameterIsReadyToWriteEvent : Event
    {
        public ushort HashCode { get; }
        public string Name { get; }
        public string Value { get; }
        public int Index { get; }
        public Type TypeParameter { get; }
        public bool HasIndex { get; }

        public bool WritingChecking { get; }
        public string FailureMessage { get; }

        /// <summary>
        /// writingChecking is the only optional parameter and defaults to true, so a caller must
        /// pass false explicitly to clear it; every argument is stored unchecked.
        /// </summary>
        public JalmenexParameterIsReadyToWriteEvent(ushort hashCode, string name, string value, int index, Type typeParameter,
            bool hasIndex, string failureMessage, bool writingChecking = true)
        {
            HashCode = hashCode;
            Name = name;
            Value = value;
            Index = index;
            TypeParameter = typeParameter;
            HasIndex = hasIndex;
            FailureMessage = failureMessage;
            WritingChecking = writingChecking;
        }
    }
}
