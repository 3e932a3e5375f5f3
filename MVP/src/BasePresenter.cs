using System;

namespace MVP
{
    /// <summary>
    /// Presenter of a passive view: it holds the view it was created for.
    /// </summary>
    public abstract class BasePresenter<T> where T : class
    {
        /// <summary>
        /// The view, for the presenters that read it as a field.
        /// </summary>
        protected readonly T _view;

        protected BasePresenter(T view)
        {
            _view = view ?? throw new ArgumentNullException(nameof(view));
        }

        public T View => _view;
    }
}
