using System;
using System.ComponentModel;
using System.Reflection;

/// <summary>
/// Converts the warehouse's stored integers to its enums and names them for display. It stands in
/// the global namespace, so files that also import System.ComponentModel (which has an
/// EnumConverter of its own) still find this one.
/// </summary>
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
