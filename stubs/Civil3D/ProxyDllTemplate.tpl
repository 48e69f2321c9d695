// Stands in for AutoCAD Civil 3D's ProxyDllTemplate.tpl: a proxy whose methods only say who they are.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        public void Draw() { Say("Draw"); }
        public void GetLogicalNames() { Say("GetLogicalNames"); }
        public void GetInputParameters() { Say("GetInputParameters"); }
        public void GetOutputParameters() { Say("GetOutputParameters"); }

        private static void Say(string method)
        {
            Console.WriteLine(method + ": %SubassemblyClassName_Proxy%, %XamlFileName_Proxy%.xaml, %Version_Proxy%");
        }
    }
}
