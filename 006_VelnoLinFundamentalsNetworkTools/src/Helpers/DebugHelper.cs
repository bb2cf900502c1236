/*
 * Builds readable debug text from objects. UnrollObjectToString prints simple values directly and
 * otherwise writes the type name followed by one line per public property. Array properties are
 * expanded element by element through a recursive call, while other property values use their own
 * ToString. ToSanitizedString puts each item on its own line.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;


namespace VelnoLin.Fundamentals.NetworkTools.Helpers
{
    public static class DebugHelper
    {
        public static string ToSanitizedString(this IEnumerable<object> enumerable)
        {
            var sb = new StringBuilder();
            foreach (var item in enumerable)
            {
                // Every item ends with a line break, and an empty sequence yields an empty string.
                sb.AppendLine(item.ToString());
            }

            return sb.ToString();
        }

        public static string UnrollObjectToString(this object instance, int level = 0)
        {
            try
            {
                var sb = new StringBuilder();
                if (instance == null)
                {
                    return "<null>";
                }

                if (instance is string || instance is double || instance is int || instance is DateTime)
                {
                    return instance.ToString();
                }

                var type = instance.GetType();
                sb.AppendLine(type.Name);

                foreach (PropertyInfo info in type.GetProperties())
                {
                    Type objectType = info.PropertyType;

                    if (objectType.IsEnumerable())
                    {
                        continue;
                    }
                    else if (objectType.IsArray)
                    {
                        var elements = (Array)info.GetValue(instance, null);
                        foreach (var element in elements)
                        {
                            // Each element is unrolled recursively, so a null element appears as
                            // "<null>".
                            sb.AppendLine(element.UnrollObjectToString(level++));
                        }

                        continue;
                    }

                    if (objectType.IsNullable())
                    {
                        object value = info.GetValue(instance, null);
                        // An int? property Count holding 5 prints "Int32?", a tab, "Count", a tab,
                        // then "5"; a null value leaves the last field empty.
                        sb.AppendLine($"{objectType.GetUnderlyingTypeName()}?\t{info.Name}\t{value}");

                        continue;
                    }

                    var propertyValue = info.GetValue(instance, null);
                    // Interpolating the Type gives its full name, such as System.String.
                    sb.AppendLine($"{objectType}\t{info.Name}\t{propertyValue}");
                }

                return sb.ToString();
            }
            catch (Exception error)
            {
                // An exception from any step, such as a throwing getter, discards the partial text
                // and returns "<failed>" after logging.
                Console.WriteLine(error);

                return "<failed>";
            }
        }
    }
}
