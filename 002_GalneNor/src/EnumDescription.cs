using System;
using System.ComponentModel;
using System.Linq;

namespace GalneNor
{
    /// <summary>
    /// Turns the command-line enums into the switch text of their [Description] attributes and
    /// back.
    /// </summary>
    public static class EnumDescription
    {
        /// <summary>
        /// The text of the value's [Description] attribute, or its name when it has none.
        /// </summary>
        public static string Description(this Enum Value)
        {
            DescriptionAttribute Attribute = Value.GetType().GetField(Value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().FirstOrDefault();

            return (Attribute == null) ? Value.ToString() : Attribute.Description;
        }

        /// <summary>
        /// The member of T whose Description is this text; the default member (0) when none is.
        /// </summary>
        public static T Value<T>(this string Description) where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().FirstOrDefault(Member => ((Enum)(object)Member).Description() == Description);
        }
    }
}
