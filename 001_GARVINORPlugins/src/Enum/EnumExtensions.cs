/*
 * Extension methods that turn strings and ints into values of a given enum type, or check whether
 * they match a defined member, all through System.Enum.
 */
using UnityEngine;
using System;

namespace GARVINOR.Plugins.Enum
{
    public static class EnumExtensions
    {
        public static EnumType ToEnum<EnumType>(this string strValue)
        {
            // Enum.Parse matches names case-sensitively and throws for a name that is not a
            // member.
            return (EnumType)System.Enum.Parse(typeof(EnumType), strValue);
        }

        public static bool IsDefined<EnumType>(this string strValue)
        {
            return System.Enum.IsDefined(typeof(EnumType), strValue);
        }

        public static EnumType ToEnum<EnumType>(this int intValue)
        {
            // ToObject accepts any int, so an undefined value still converts; IsDefined below
            // tells the two cases apart.
            return (EnumType)System.Enum.ToObject(typeof(EnumType), intValue);
        }

        public static bool IsDefined<EnumType>(this int intValue)
        {
            return System.Enum.IsDefined(typeof(EnumType), intValue);
        }

    }

}
