/*
 * A server components tab built on the shared component manager page, with two added buttons. One
 * loads the checked components into the local library and the other loads them into the project,
 * and both hand the work to the presenter. Selection changes reported by the base page are
 * forwarded to the same presenter.
 */
using System.Windows.Forms;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Вкладка компонентов сервера: отмеченные компоненты загружаются в проект или в локальную
    /// библиотеку.
    /// </summary>
    public sealed class OnlineComponentManagerPage : ComponentManagerPage<ComponentManagerOnlineEntity>
    {
        private readonly OnlineComponentManagerPresenter _presenter;

        public OnlineComponentManagerPage(OnlineComponentManagerPresenter presenter, DataGridViewColumnHeaderCell headerCell,
            ComponentDataGridBehaviour behaviour)
            : base(presenter, headerCell, behaviour)
        {
            // The base receives the same instance; it is kept here under its online type so the
            // load methods can be reached.
            _presenter = presenter;
            Name = "Онлайн-библиотека";
            AddButton("Загрузить в библиотеку", async () => await _presenter.LoadSelectedComponentsToLibrary());
            AddButton("Загрузить в проект", async () => await _presenter.LoadSelectedComponentsToProject());
        }

        protected override void OnSelectedComponentChanged(ComponentManagerOnlineEntity component) =>
            _presenter.OnSelectedComponentChanged(component);
    }
}
