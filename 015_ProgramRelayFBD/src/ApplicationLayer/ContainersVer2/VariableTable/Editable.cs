/*
 * Yes and No take implicit values 0 and 1, so reordering them changes any stored or cast numbers.
 */
using Jalmenex.General;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

public enum Editable
{
    [MyDescription("VariableTable_EditableYesValue")] 
    Yes,

    [MyDescription("VariableTable_EditableNoValue")]
    No
}
