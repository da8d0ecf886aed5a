/*
 * Fills a type's static delegate fields: BindDelegates finds the type by token through the
 * assembly's manifest module, then resolves one method per field from that field's token and
 * stores a delegate of the same type in it.
 */
namespace DelegateRuntime
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    internal class DelegateBinder
    {
        internal static Module module;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BindDelegates(int typemdt)
        {
            // 0x2000000 is the TypeDef token table, so typemdt is a row number in it.
            Type delegateType = module.ResolveType(0x2000000 + typemdt);
            foreach (FieldInfo field in delegateType.GetFields())
            {
                MethodInfo method = (MethodInfo) module.ResolveMethod(field.MetadataToken + 0x6000000);
                field.SetValue(null, (MulticastDelegate) Delegate.CreateDelegate(delegateType, method));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateBinder()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static DelegateBinder()
        {
            // Runs before any BindDelegates call, so module is set when tokens are resolved.
            module = typeof(DelegateBinder).Assembly.ManifestModule;
        }

        internal delegate void ObjectCallback(object o);
    }
}
