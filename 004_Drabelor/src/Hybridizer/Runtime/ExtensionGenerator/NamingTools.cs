using System;
using System.Linq;

namespace Hybridizer.Runtime.ExtensionGenerator
{
    /// <summary>
    /// C# spellings of types for generated source.
    /// </summary>
    public static class NamingTools
    {
        /// <summary>
        /// The type's C# name without its namespace; nonamespace tells that the name stands alone
        /// (void and generic parameters). Arrays keep their element's name, generic arguments are
        /// written in full with global::, and a nested type gives only its own name.
        /// </summary>
        public static string CSharpTypeName(Type type, out bool nonamespace)
        {
            nonamespace = false;
            if (type.FullName == "System.Void")
            {
                nonamespace = true;
                return "void";
            }
            if (type.IsArray)
            {
                return CSharpTypeName(type.GetElementType(), out nonamespace) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            }
            if (type.IsGenericParameter)
            {
                nonamespace = true;
                return type.Name;
            }
            if (type.IsGenericType)
            {
                string name = type.Name.Substring(0, type.Name.IndexOf('`'));
                return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GlobalTypeName)) + ">";
            }
            return type.Name;
        }

        private static string GlobalTypeName(Type type)
        {
            bool nonamespace;
            string name = CSharpTypeName(type, out nonamespace);
            return nonamespace ? name : "global::" + type.Namespace + "." + name;
        }
    }
}
