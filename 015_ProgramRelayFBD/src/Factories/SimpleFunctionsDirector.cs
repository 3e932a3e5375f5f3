using System;
using System.Collections.Generic;
using Nevron.Diagram;

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// Построитель простых функций: входы слева, один выход справа, обозначение внутри рамки.
    /// </summary>
    [Serializable]
    internal sealed class SimpleFunctionsDirector
    {
    }
}
