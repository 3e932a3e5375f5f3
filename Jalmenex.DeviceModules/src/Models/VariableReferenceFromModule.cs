/*
 * Reference from a module's StatusVariable property to a variable. Clearing it sets StatusVariable
 * to null, which also resets the stored id and sets IsModified. The path shows the name and the
 * slot counted from 1, for example "Name / 3" for slot 2. Only the same model instance counts as
 * its target.
 */
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.DeviceModules.Models
{
    /// <summary>
    /// Ссылка модуля расширения на переменную, в которую прибор пишет состояние модуля.
    /// </summary>
    internal sealed class VariableReferenceFromModule : BaseVariableReferenceFromProperty
    {
        private readonly DeviceModuleModel _model;

        public VariableReferenceFromModule(DeviceModuleModel model)
            : base(nameof(DeviceModuleModel.StatusVariable), ReferenceToDocumentType.Device, ReferenceAction.Output)
        {
            _model = model;
        }

        public override void ClearReference()
        {
            _model.StatusVariable = null;
        }

        public override string GetPath()
        {
            return $"{_model.Name} / {_model.SlotNumber + 1}";
        }

        public override bool EqualsTarget(object target)
        {
            return ReferenceEquals(_model, target);
        }
    }
}
