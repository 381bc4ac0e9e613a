using System;

namespace BELLETO.Model.Common
{
    /// <summary>
    /// Creates objects by the name of their assembly, namespace and class, so that the client can pick a view or an
    /// SDK's class from its settings. Where no namespace is given it is the assembly's name.
    /// </summary>
    public static class CreatorCom
    {
        /// <summary>
        /// The type namespaceName.typeName in assemblyName, or null when there is none.
        /// </summary>
        public static Type GetObjType(string assemblyName, string namespaceName, string typeName)
        {
            return Type.GetType(namespaceName + "." + typeName + ", " + assemblyName);
        }

        public static Type GetObjType(string assemblyName, string typeName)
        {
            return GetObjType(assemblyName, assemblyName, typeName);
        }

        /// <summary>
        /// A new object of the type, made by its parameterless constructor, or null when there is no such type.
        /// </summary>
        public static object CreateObject(string assemblyName, string namespaceName, string typeName)
        {
            return CreateObjectByParam(assemblyName, namespaceName, typeName, null);
        }

        public static object CreateObject(string assemblyName, string typeName)
        {
            return CreateObject(assemblyName, assemblyName, typeName);
        }

        /// <summary>
        /// A new object of the type, made by the constructor that takes args (the parameterless one when args is null),
        /// or null when there is no such type.
        /// </summary>
        public static object CreateObjectByParam(string assemblyName, string typeName, params object[] args)
        {
            return CreateObjectByParam(assemblyName, assemblyName, typeName, args);
        }

        private static object CreateObjectByParam(string assemblyName, string namespaceName, string typeName, object[] args)
        {
            Type type = GetObjType(assemblyName, namespaceName, typeName);
            return type == null ? null : Activator.CreateInstance(type, args);
        }
    }
}
