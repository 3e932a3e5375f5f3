/*
 * Event that carries the online debugging scheme view of a program that has been disabled; the
 * view is set once in the constructor.
 */
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Events
{
   /// <summary>
   /// Программа отключена (платформа перезапущена или подключение потеряно).
   /// </summary>
   public sealed class ProgramIsDisabledEvent
   {
      public ProgramIsDisabledEvent(IOnlineDebuggingSchemeView debuggingSchemeView)
      {
         DebuggingSchemeView = debuggingSchemeView;
      }

      public IOnlineDebuggingSchemeView DebuggingSchemeView { get; }
   }
}
