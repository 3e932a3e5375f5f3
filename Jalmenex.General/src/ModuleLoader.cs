using System;
using System.Reflection;

namespace Jalmenex.General
{
    /// <summary>
    /// Creates objects of classes that live in assemblies loaded at run time by file name.
    /// </summary>
    public static class ModuleLoader
    {
        /// <summary>
        /// Loads the assembly at the given path and creates the named class with its parameterless
        /// constructor, which may be non-public. Throws when the file or class is missing or the
        /// class does not implement T.
        /// </summary>
        public static T Resolve<T>(string assemblyPath, string className) where T : class
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            Type type = assembly.GetType(className, true);
            if (!typeof(T).IsAssignableFrom(type))
            {
                throw new InvalidCastException($"{type.FullName} does not implement {typeof(T).FullName}.");
            }

            return (T)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Same as Resolve.
        /// </summary>
        public static T CreateInstanceFromModule<T>(string assemblyPath, string className) where T : class
        {
            return Resolve<T>(assemblyPath, className);
        }
    }
}
