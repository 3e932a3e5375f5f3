/*
 * Presenter contract: refreshes its view from the model and reports whether it holds an error.
 */
namespace Jalmenex.InterfaceLora.Infrastructure.Adapters
{
    internal interface INodeContainerContentPresenter
    {
        bool HasError { get; }

        void UpdateByModel();
    }
}
