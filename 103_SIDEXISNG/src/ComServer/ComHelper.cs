using System;
using Microsoft.Win32;

namespace SIDEXISNG
{
    /// <summary>
    /// Registration of a class of this program as an out-of-process (LocalServer32) COM server, called from the
    /// [ComRegisterFunction]/[ComUnregisterFunction] methods when regasm registers the assembly.
    /// </summary>
    public static class ComHelper
    {
        /// <summary>
        /// Turns the in-process registration regasm wrote for <paramref name="type"/> into a local server one:
        /// removes CLSID\{guid}\InprocServer32 and points CLSID\{guid}\LocalServer32 at the program file.
        /// </summary>
        public static void RegasmRegisterLocalServer(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            using (var classKey = Registry.ClassesRoot.OpenSubKey(GetClassKeyName(type), true))
            {
                if (classKey == null)
                {
                    throw new InvalidOperationException($"The class {type.FullName} is not registered (no key HKCR\\{GetClassKeyName(type)}).");
                }

                classKey.DeleteSubKeyTree("InprocServer32", false);
                using (var localServerKey = classKey.CreateSubKey("LocalServer32"))
                {
                    localServerKey.SetValue(string.Empty, type.Assembly.Location, RegistryValueKind.String);
                }
            }
        }

        /// <summary>Removes the class key CLSID\{guid} of <paramref name="type"/> with everything below it.</summary>
        public static void RegasmUnregisterLocalServer(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            Registry.ClassesRoot.DeleteSubKeyTree(GetClassKeyName(type), false);
        }

        private static string GetClassKeyName(Type type)
        {
            return @"CLSID\" + type.GUID.ToString("B");
        }
    }
}
