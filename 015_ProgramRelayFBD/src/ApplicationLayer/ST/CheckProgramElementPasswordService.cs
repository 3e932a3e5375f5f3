/*
 * Gates opening a password-protected function block or function. Each method first throws a
 * not-found exception for an unknown id, then loads the element and returns true without asking
 * when the element has no password, is not locked, or the main presenter already has a tab for it.
 * Otherwise it shows the password dialog: a null result returns false, a wrong password throws
 * WrongPasswordException, and a correct one clears IsLocked and stores the element back in its
 * repository.
 */
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal class CheckProgramElementPasswordService : ICheckProgramElementPasswordService
    {
        private readonly IFunctionBlockRepository _functionBlockRepository;
        private readonly IFunctionRepository _functionRepository;
        private readonly IShowCheckPasswordFormService _showCheckPasswordFormService;

        public CheckProgramElementPasswordService(
            IFunctionRepository functionRepository,
            IFunctionBlockRepository functionBlockRepository,
			IShowCheckPasswordFormService showCheckPasswordFormService)
        {
            _functionRepository = functionRepository;
            _functionBlockRepository = functionBlockRepository;
            _showCheckPasswordFormService = showCheckPasswordFormService;
        }

        public bool CheckPasswordByFunctionBlockId(System.Guid functionBlockId, IWin32Window parentWindow, IMainPresenter mainPresenter)
        {
            // An unknown id throws here, before the element is loaded and before any dialog
            // appears.
            if (!_functionBlockRepository.Contains(functionBlockId))
            {
                throw new FunctionBlockNotFoundException(Resources.StFunctionBlockElementNotExist);
            }

            var functionBlock = _functionBlockRepository.LoadByUniqueId(functionBlockId);

            // Any one of these three conditions grants access without a prompt. The cast to object
            // makes the tab test a plain reference check against null, bypassing any overloaded ==
            // operator.
            if (!functionBlock.Password.IsDefined 
                || !functionBlock.IsLocked 
                || (object)mainPresenter.GetTabByCalledProgramElementId(functionBlockId) != null)
            {
                return true;
            }

            var password = _showCheckPasswordFormService.ShowDialog(parentWindow);

            // A null result from the dialog is refused quietly with false, while a mismatched
            // password throws instead.
            if (password == null)
            {
                return false;
            }

            if (!functionBlock.Password.Equals(password))
            {
                throw new WrongPasswordException(Resources.String358);
            }
            
            // Clearing the lock and storing the element means a later check on it returns true at
            // the IsLocked test, without showing the dialog.
            functionBlock.IsLocked = false;
            _functionBlockRepository.Store(functionBlock);
            return true;
        }

        /// <summary>
        /// Same steps as the function-block check, applied through the function repository and its
        /// not-found exception.
        /// </summary>
        public bool CheckPasswordByFunctionId(System.Guid functionId, IWin32Window parentWindow, IMainPresenter mainPresenter)
        {
            if (!_functionRepository.Contains(functionId))
            {
                throw new FunctionNotFoundException(Resources.StFunctionElementNotExist);
            }

            var function = _functionRepository.LoadByUniqueId(functionId);

            if (!function.Password.IsDefined 
                || !function.IsLocked
                || (object)mainPresenter.GetTabByCalledProgramElementId(functionId) != null)
            {
                return true;
            }

			var password = _showCheckPasswordFormService.ShowDialog(parentWindow);

            if (password == null)
            {
                return false;
            }

            if (!function.Password.Equals(password))
            {
                throw new WrongPasswordException(Resources.String358);
            }


            function.IsLocked = false;
            _functionRepository.Store(function);
            return true;
        }
    }
}
