using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace Subassembly
{
    /// <summary>
    /// This class is used to create proxy to refelct members in xml file so that subassembly dll can be loaded dynamically.
    /// </summary>
    internal class RStO12_Tafel_1_Zeile_2_2_V2020
    {
        #region Fields
        private static object _subassemblyProxy;
        private static MethodInfo _DrawMethod;
        private static MethodInfo _GetLogicalNamesMethod;
        private static MethodInfo _GetInputParametersMethod;
        private static MethodInfo _GetOutputParametersMethod;
        #endregion

        #region Constructor
        /// <summary>
        /// Runs once per AppDomain, so every instance shares one proxy object and one set of
        /// methods. An exception thrown here leaves the type unusable for the rest of the process.
        /// </summary>
        static RStO12_Tafel_1_Zeile_2_2_V2020()
        {
            _subassemblyProxy = null;
            _DrawMethod = null;
            _GetLogicalNamesMethod = null;
            _GetInputParametersMethod = null;
            _GetOutputParametersMethod = null;

            var thisAssemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var proxyDllFile = Path.Combine(thisAssemblyFolder, "d845beab2fc745dcaf7eae6e3460150d_Proxy.dll");

            // Try to work out in which place to find proxy dll template file.
            var templateFolder = Path.GetDirectoryName(Application.ExecutablePath);
            var templateDllFile = Path.Combine(templateFolder, "ProxyDllTemplate.tpl");

            var createProxy = false;

            // The proxy is rebuilt only when it is missing or older than the template. If the
            // template is absent, an existing proxy is kept whatever its age.
            if (!File.Exists(proxyDllFile))
                createProxy = true;
            else
            {
                if (File.Exists(templateDllFile))
                {
                    var lwtProxy = File.GetLastWriteTime(proxyDllFile);
                    var lwtTemplate = File.GetLastWriteTime(templateDllFile);
                    if (lwtProxy < lwtTemplate)
                        createProxy = true;
                }
                else
                {
                    // Proxy dll file exists but template dll file doesn't exist.
                    // In this case, we have to use the existing proxy dll file.
                }
            }
            // When the proxy is missing, the template must exist, or ReadAllText throws out of the
            // static constructor.
            if (createProxy)
            {
                // Create proxy dll.
                var fileText = File.ReadAllText(templateDllFile);
                // Tokens must match the template text exactly; a token that is not found is left
                // in place unchanged.
                fileText = fileText.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_1_Zeile_2_2_V2020");
                fileText = fileText.Replace("%XamlFileName_Proxy%", "d845beab2fc745dcaf7eae6e3460150d");
                fileText = fileText.Replace("%Version_Proxy%", "13.0.613.0");
                   
                var assembliesReferenced = new string[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
                

                // The old proxy is removed first, so a failed compile leaves no stale dll behind.
                if (File.Exists(proxyDllFile))
                    File.Delete(proxyDllFile);
                CompileCodes(fileText, assembliesReferenced, proxyDllFile);
            }

            // Load Subassembly from dll.
            InitializeMethods(proxyDllFile);
        }

        private static void InitializeMethods(string dllFile)
        {
            // Failures are swallowed here, so the method fields stay null and each public method
            // then throws on its first call.
            try
            {
                // Create instance of class in dll.
                var subassemblyAssembly = Assembly.LoadFrom(dllFile);
                // Passing true makes a missing type throw, which lands in the catch below.
                Type subassemblyType = subassemblyAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_1_Zeile_2_2_V2020", true);

                // Get methods.
                _DrawMethod = subassemblyType.GetMethod("Draw");
                _GetLogicalNamesMethod = subassemblyType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = subassemblyType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = subassemblyType.GetMethod("GetOutputParameters");

                // Create instance of Subassembly Express
                _subassemblyProxy = Activator.CreateInstance(subassemblyType);
            }
            catch (Exception)
            {
                // If exception is catched here, that means something is wrong when load this dll, in this case, just let it throw exception when AutoCAD Civil 3D is trying to use it.
            }
        }

        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // Create parameters for compile
            var cp = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            cp.GenerateExecutable = false;

            using (var csProvider = new CSharpCodeProvider())
            {
                CompilerResults cr = csProvider.CompileAssemblyFromSource(cp, sourceCodes);
                if (cr.Errors.HasErrors)
                {
                    // This propagates out of the static constructor.
                    throw new ApplicationException("Failed to compile assembly from source!" + cr.Errors.ToString());
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Invoke passes no arguments, so the proxy methods must take none, and their return values
        /// are discarded.
        /// </summary>
        public void Draw()
        {
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
        #endregion
    }
}
