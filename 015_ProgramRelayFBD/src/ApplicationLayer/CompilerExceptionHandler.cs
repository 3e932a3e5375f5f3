using System.Linq;
using Jalmenex.Compiling;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Сервис для обработки ошибок компиляции.
    /// </summary>
    public sealed class CompilerExceptionHandler
    {
        private readonly IFormView _mainView;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CompilerExceptionHandler"/>.
        /// </summary>
        /// <param name="mainView">Представление главной формы в MVP паттерне.</param>
        public CompilerExceptionHandler(IFormView mainView) => _mainView = mainView;

        /// <summary>
        /// Обрабатывает ошибку компиляции.
        /// </summary>
        /// <param name="ex">Экзмепляр класса <see cref="CompilerException"/>, содержащий сведения об ошибке компиляции.</param>
        /// <param name="compiler">Компилятор FBD.</param>
        public void Handle(CompilerException ex, ICompiler compiler)
        {
            // Every element named in the exception is marked with one error class.
            var againError = ex.ErrorClass;

            // Nodes that are not Element are skipped.
            foreach (var drawingNode in ex.Nodes.OfType<Element>())
            {
                compiler.AddElementWithError(drawingNode, againError);
            }

            // The status line shows the error after the elements are marked.
            _mainView.SetStatusMessage(ex.CreateErrorData());
        }
    }
}
