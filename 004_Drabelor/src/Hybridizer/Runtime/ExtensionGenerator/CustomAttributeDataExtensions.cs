using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Hybridizer.Runtime.ExtensionGenerator
{
    /// <summary>
    /// Builds attributes from their metadata, for members of reflection-only assemblies, whose
    /// attributes cannot be instantiated.
    /// </summary>
    public static class CustomAttributeDataExtensions
    {
        /// <summary>
        /// Returns a T made from the member's attribute of the same full name, with its
        /// constructor and named arguments; null when the member has none.
        /// </summary>
        public static T GetCustomAttributeFromData<T>(this MemberInfo member) where T : Attribute
        {
            CustomAttributeData data = member.GetCustomAttributesData().FirstOrDefault(d => d.AttributeType.FullName == typeof(T).FullName);
            if (data == null)
            {
                return null;
            }
            string[] signature = data.Constructor.GetParameters().Select(p => p.ParameterType.FullName).ToArray();
            ConstructorInfo constructor = typeof(T).GetConstructors().First(c => c.GetParameters().Select(p => p.ParameterType.FullName).SequenceEqual(signature));
            ParameterInfo[] parameters = constructor.GetParameters();
            T attribute = (T)constructor.Invoke(data.ConstructorArguments.Select((a, i) => Value(a, parameters[i].ParameterType)).ToArray());
            foreach (CustomAttributeNamedArgument named in data.NamedArguments)
            {
                if (named.IsField)
                {
                    FieldInfo field = typeof(T).GetField(named.MemberName);
                    field.SetValue(attribute, Value(named.TypedValue, field.FieldType));
                }
                else
                {
                    PropertyInfo property = typeof(T).GetProperty(named.MemberName);
                    property.SetValue(attribute, Value(named.TypedValue, property.PropertyType));
                }
            }
            return attribute;
        }

        /// <summary>
        /// Metadata holds enums as their underlying numbers and arrays as lists of typed values.
        /// </summary>
        private static object Value(CustomAttributeTypedArgument argument, Type type)
        {
            var items = argument.Value as IList<CustomAttributeTypedArgument>;
            if (items != null)
            {
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Value(items[i], type.GetElementType()), i);
                }
                return array;
            }
            return type.IsEnum ? Enum.ToObject(type, argument.Value) : argument.Value;
        }
    }
}
