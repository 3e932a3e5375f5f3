/*
 * Declares two boolean checks, one keyed by a function Guid and one by a function block Guid, each
 * also given a parent window and the main presenter.
 */
using System;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface ICheckProgramElementPasswordService
    {
        bool CheckPasswordByFunctionId(Guid functionId, IWin32Window parentWindow, IMainPresenter mainPresenter);

        bool CheckPasswordByFunctionBlockId(Guid functionBlockId, IWin32Window parentWindow, IMainPresenter mainPresenter);
    }
}
