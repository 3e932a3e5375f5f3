/*
 * Names a page and lists its columns in order as name and width pairs. The list starts empty.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSession
{
    public class VariablesPageConfig
    {
        public string PageName { get; set; }
        public List<(string Name, int Width)> ColumnsWidth { get; set; } = new List<(string Name, int Width)>(0);
    }
}
