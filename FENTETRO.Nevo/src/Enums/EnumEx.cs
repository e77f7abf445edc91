using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FENTETRO.Nevo.Enums
{
    public static class EnumEx
    {
        /// <summary>
        /// Gets the description string of a given enumeration.
        /// </summary>
        /// <param name="enumeration">Source enumeration.</param>
        public static string GetDescription(this Enum enumeration)
        {
            var member = enumeration.GetType().GetField(enumeration.ToString());

            var attributes = member.GetCustomAttributes(typeof(DescriptionAttribute), false);
            var attribute = attributes.First() as DescriptionAttribute;
            string descriptionKey = attribute.Description;
            // The attribute holds a resource key, not display text, so the localized string is
            // returned.
            return NevoResourceManager.GetString(descriptionKey);
        }

        /// <summary>
        /// Gets the descriptions of enumeration fields.
        /// </summary>
        /// <param name="enumeration">Source enumeration type.</param>
        public static IEnumerable<string> GetDescriptions(this Type enumeration)
        {
            return enumeration
                .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .Select(f =>
                {
                    var attributes = f.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    // Every public static field has to carry a Description attribute; otherwise
                    // the next Select dereferences null.
                    var attribute = attributes.First() as DescriptionAttribute;
                    return attribute;
                })
                .Select(f => NevoResourceManager.GetString(f.Description))
                .Distinct(); // other spellings of a member carry its description
        }

        /// <summary>
        /// Find the value of an enumeration by its description.
        /// </summary>
        /// <typeparam name="T">Type of enumeration.</typeparam>
        /// <param name="description">Description to search.</param>
        public static T GetValueFromDescription<T>(this string description)
        {
            var type = typeof(T);
            if (!type.IsEnum)
                throw new InvalidOperationException();

            foreach (var field in type.GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(field,
                    typeof(DescriptionAttribute)) as DescriptionAttribute;

                if (attribute != null)
                {
                    // The match is made on the localized text, so the lookup depends on the
                    // current resource culture.
                    if (NevoResourceManager.GetString(attribute.Description) == description)
                        return (T)field.GetValue(null);
                }
            }

            // Fields without a Description attribute are skipped.
            throw new ArgumentException("Not found.", "description");
        }
    }
}
