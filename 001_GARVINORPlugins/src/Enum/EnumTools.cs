/*
 * Static wrappers over System.Enum that test names and list the values or names of an enum type
 * given as a type argument.
 */
using UnityEngine;
using System;

namespace GARVINOR.Plugins.Enum
{
    public class EnumTools
    {
        public static bool IsEnumDefined<EnumType>(string str)
        {
            return System.Enum.IsDefined(typeof( EnumType ), str);
        }

        public static EnumType[] GetEnumValues<EnumType>()
        {
            // The cast works because GetValues returns an array whose element type is the enum
            // itself.
            return (EnumType[])System.Enum.GetValues(typeof(EnumType));
        }

        public static string[] GetEnumNames<EnumType>()
        {
            return System.Enum.GetNames(typeof(EnumType));
        }

    }

}
