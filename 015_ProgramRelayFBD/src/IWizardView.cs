namespace ProgramRelayFBD;

using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;

/// <summary>
/// Представляет внутренний интерфейс представления мастера.
/// </summary>
internal interface IWizardView
{
    #region Properties
    /// <summary>
    /// Ordered list of the wizard's pages.
    /// </summary>
    List<IWizardPage> Pages
    {
        get;
    }

    object Tag
    {
        get;
        set;
    }
    #endregion

    /// <summary>
    /// Shows the given page as the current content.
    /// </summary>
    void SetContent(IWizardPage page);

    /// <summary>
    /// Событие, возникающее перед инициализацией компонентов.
    /// </summary>
    event EventHandler Initializing;

    /// <summary>
    /// Событие, возникающее перед загрузкой формы.
    /// </summary>
    event EventHandler Load;
}
