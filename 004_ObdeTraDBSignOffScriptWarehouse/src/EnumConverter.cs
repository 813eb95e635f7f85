using System;
using System.ComponentModel;
using System.Reflection;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    public static class EnumConverter
    {
        public static T Int32ToEnum<T>(int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// The Description of the first member declared with the value, else its name.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetValue(null).Equals(value))
                {
                    DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    return attributes.Length > 0 ? attributes[0].Description : field.Name;
                }
            }
            return value.ToString();
        }
    }
}
