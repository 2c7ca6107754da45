/*
 * Reflection lookups that also search the base types.
 */
namespace TalraNix.UI.Helpers
{
    using System.Reflection;

    public static class ReflectionHelpers
    {
        /// <summary>
        /// The property of that name declared on the type or one of its base types, or null.
        /// </summary>
        public static PropertyInfo GetProperty(TypeInfo type, string name)
        {
            while (type != null)
            {
                var property = type.GetDeclaredProperty(name);
                if (property != null)
                {
                    return property;
                }
                type = type.BaseType?.GetTypeInfo();
            }
            return null;
        }
    }
}
