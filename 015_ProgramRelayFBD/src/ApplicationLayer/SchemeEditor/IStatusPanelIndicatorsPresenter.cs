/*
 * Declares a presenter contract for status panel indicators. It sets a progress maximum per panel
 * type and toggles visibility per panel type. Seven integer setters cover function block and
 * variable counts, plus stack, retain, RAM, ROM and system retain usage.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IStatusPanelIndicatorsPresenter
    {
        void SetMaxValueProgress(TypeStatusPanel statusPanelType, int max);

        void ChangeStatusPanelVisibility(TypeStatusPanel statusPanelType, VisibledStatusPanel visibilityStatus, bool isVisible);

        void UpdateFunctionalBlockCount(int value);

        void UpdateVariableCount(int value);

        void UpdateStackValueUsed(int value);

        void UpdateRetainValueUsed(int value);

        void UpdateRamValueUsed(int value);

        void UpdateRomValueUsed(int value);

        void UpdateSystemRetainValueUsed(int value);
    }
}
