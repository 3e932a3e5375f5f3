/*
 * Yes and No take implicit values 0 and 1, and each carries its own MyDescription key.
 */
using Jalmenex.General;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

public enum Visibility
{
    [MyDescription("VariableTable_VisibleValue")]
    Yes,

    [MyDescription("VariableTable_InvisibleValue")]
    No
}
