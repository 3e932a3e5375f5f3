/*
 * Abstracts a wizard window that raises Load and Initializing events, holds its page list and a
 * free Tag object, and sets its content from a page.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal interface IWizardView
    {
        event EventHandler Load;
        event EventHandler Initializing;
        List<IWizardPage> Pages { get; }
        object Tag { get; set; }
        /// <summary>
        /// Устанавливает контент для визарда.
        /// </summary>
        void SetContent(IWizardPage page);
    }
}
