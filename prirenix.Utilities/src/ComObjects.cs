using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace prirenix.Utilities
{
    /// <summary>
    /// COM look-ups by ProgID or CLSID. On Windows they go to COM; elsewhere, where there is no COM
    /// activation, they create the loaded class that is registered under that ProgID or CLSID.
    /// </summary>
    public static class ComObjects
    {
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        public static object GetActiveObject(string progId)
        {
            return IsWindows ? Marshal.GetActiveObject(progId) : CreateLoaded(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(a => a.Value == progId), progId);
        }

        public static object CreateInstance(string progId)
        {
            return IsWindows ? Activator.CreateInstance(Type.GetTypeFromProgID(progId)) : GetActiveObject(progId);
        }

        public static object CreateInstance(Guid clsid)
        {
            return IsWindows ? Activator.CreateInstance(Type.GetTypeFromCLSID(clsid)) : CreateLoaded(t => t.IsClass && t.GUID == clsid && t.GetCustomAttributes(typeof(GuidAttribute), false).Any(), clsid.ToString());
        }

        /// <summary>
        /// Throws as COM does for a class that is not registered (REGDB_E_CLASSNOTREG).
        /// </summary>
        private static object CreateLoaded(Func<Type, bool> registered, string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                Type type = types.FirstOrDefault(t => !t.IsAbstract && registered(t));
                if (type != null)
                {
                    return Activator.CreateInstance(type);
                }
            }
            throw new COMException("Class not registered: " + name, unchecked((int)0x80040154));
        }
    }
}
