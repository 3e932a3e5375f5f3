using System;

namespace MVP
{
    /// <summary>
    /// Presenter of a passive view: it holds the view it was created for.
    /// </summary>
    public abstract class BasePresenter<T> where T : class
    {
        protected BasePresenter(T view)
        {
            View = view ?? throw new ArgumentNullException(nameof(view));
        }

        public T View { get; }
    }
}
