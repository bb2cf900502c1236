/*
 * Assigns to each public field of a type, located by metadata token, a delegate bound to a method
 * resolved from that field's own token.
 */
namespace DelegateProxies;

using System;
using System.Reflection;

internal class DelegateProxyInitializer
{
    internal delegate void ObjectCallback(object o);
    
    internal static Module ManifestModule = typeof(DelegateProxyInitializer).Assembly.ManifestModule;
    
    internal static void InitializeDelegates(int typemdt)
    {
        // 0x2000000 marks the TypeDef table, so typemdt is the row: 5 gives token 0x2000005.
        var type = ManifestModule.ResolveType(0x2000000 + typemdt);
        FieldInfo[] fields = type.GetFields();
        for (int i = 0; i < fields.Length; i++)
        {
            System.Reflection.FieldInfo field = fields[i];
            // Each field's token plus 0x6000000 gives the method token paired with that field.
            var method = (MethodInfo)ManifestModule.ResolveMethod(field.MetadataToken + 0x6000000);
            field.SetValue(null, Delegate.CreateDelegate(type, method));
        }
    }
}
