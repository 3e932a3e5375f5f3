using System;
using Xunit;

namespace Vizualization.Tests
{
    public class VisualizationPresenterTests
    {
        private sealed class View : IVisualizationView
        {
            public EventHandler Handlers;

            public event EventHandler CreatingDocument
            {
                add => Handlers += value;
                remove => Handlers -= value;
            }
        }

        // The view raises CreatingDocument from inside its own constructor, right after it creates
        // its presenter, so the presenter has to be subscribed by the time its constructor returns.
        [Fact]
        public void Presenter_IsSubscribedToCreatingDocument_OnceCreated()
        {
            var view = new View();

            var presenter = new VisualizationPresenter(view);

            Assert.Same(presenter, Assert.Single(view.Handlers.GetInvocationList()).Target);
        }
    }
}
