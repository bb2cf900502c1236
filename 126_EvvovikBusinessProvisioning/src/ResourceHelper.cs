/*
 * Reads a static property, public or non-public, by name through reflection and casts its value to
 * T. A null argument or a missing property yields default(T), while a value of another type makes
 * the cast throw.
 */
using System;
using System.Reflection;

namespace Evvovik.Business.Provisioning
{
    public class ResourceHelper
    {
        public static T TryGetResourceValue<T>(Type resourceType, string resourceName)
        {
            if (resourceType == null || resourceName == null)
            {
                return default(T);
            }

            PropertyInfo propertyInfo = resourceType.GetProperty(resourceName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            if (propertyInfo == null)
            {
                return default(T);
            }
            return (T) propertyInfo.GetValue(null, null);
        }
    }
}
