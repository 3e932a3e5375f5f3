using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Restartable timer; StartNew replaces both callback and interval, while Start resumes with
    /// the previous ones.
    /// </summary>
    public interface ITimer
    {
        /// <summary>
        /// Сбрасывает таймер (если работает) и запускает его заново с новым указанием 
        /// коллбэка и таймаута.
        /// </summary>
        void StartNew(Action callback, TimeSpan timerInterval);

        /// <summary>
        /// Запускает таймер с предыдущими настройками (таймаут и коллбэк), возобновляя его работу
        /// после остановки.
        /// Либо, если установка таймера никогда не была инициирована вызовом метода StartNew(),
        /// инициализирует таймер неопределенной задачей.
        /// </summary>
        void Start();

        /// <summary>
        /// Останавливает работу таймера. Если таймер заново никогда не был запущен - 
        /// инициализирует его неопределенной задачей.
        /// </summary>
        void Stop();
    }
}
