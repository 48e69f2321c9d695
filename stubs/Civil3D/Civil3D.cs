// Stands in for AutoCAD Civil 3D: loads a subassembly dll, creates its class by reflection and calls the named methods.
using System;
using System.Linq;
using System.Reflection;

namespace Civil3D
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                var subassemblyType = Assembly.LoadFrom(args[0]).GetTypes().Single(t => t.Namespace == "Subassembly");
                var subassembly = Activator.CreateInstance(subassemblyType);
                foreach (var method in args.Skip(1))
                    subassemblyType.GetMethod(method).Invoke(subassembly, null);
                return 0;
            }
            catch (Exception e)
            {
                while (e.InnerException != null)
                    e = e.InnerException;
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
