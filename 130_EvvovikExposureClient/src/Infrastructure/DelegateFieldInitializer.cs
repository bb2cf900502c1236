/*
 * Fills each public static field of a type with a delegate of that same type. The type is resolved
 * from the given number plus a fixed offset, and each delegate is bound to the method resolved
 * from that field's token plus another offset.
 */
using System;
using System.Reflection;

namespace Evvovik.Exposure.Client.Infrastructure
{
  internal class DelegateFieldInitializer
  {
    internal static Module ManifestModule = typeof (DelegateFieldInitializer).Assembly.ManifestModule;

    internal static void InitializeFields(int typeToken)
    {
      Type type = ManifestModule.ResolveType(33554432 + typeToken);
      FieldInfo[] fields = type.GetFields();
      for (int index = 0; index < fields.Length; ++index)
      {
        FieldInfo field = fields[index];
        MethodInfo method = (MethodInfo) ManifestModule.ResolveMethod(field.MetadataToken + 100663296);
        field.SetValue(null, Delegate.CreateDelegate(type, method));
      }
    }

    internal delegate void ObjectHandler(object o);
  }
}
