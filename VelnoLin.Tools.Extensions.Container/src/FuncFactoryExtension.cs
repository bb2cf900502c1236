using System;
using System.Reflection;
using Unity;
using Unity.Builder;
using Unity.Extension;
using Unity.Resolution;
using Unity.Strategies;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    /// Unity extension that builds the factories <c>Func&lt;TArg, T&gt;</c> (Unity builds <c>Func&lt;T&gt;</c> only), resolved
    /// or injected: each call resolves T with the argument as its dependency of type TArg. A registered factory is kept.
    /// </summary>
    internal sealed class FuncFactoryExtension : UnityContainerExtension
    {
        private static readonly MethodInfo CreateFactoryMethod = typeof(FuncFactoryExtension).GetMethod(nameof(CreateFactory), BindingFlags.NonPublic | BindingFlags.Static);

        protected override void Initialize()
        {
            Context.Strategies.Add(new FuncFactoryStrategy(), UnityBuildStage.PreCreation);
        }

        private static Func<TArg, T> CreateFactory<TArg, T>(IUnityContainer container, string name)
        {
            return arg => (T)container.Resolve(typeof(T), name, new DependencyOverride(typeof(TArg), arg));
        }

        private sealed class FuncFactoryStrategy : BuilderStrategy
        {
            public override void PreBuildUp(ref BuilderContext context)
            {
                if (context.Existing == null && context.Type.IsGenericType && context.Type.GetGenericTypeDefinition() == typeof(Func<,>))
                {
                    context.Existing = CreateFactoryMethod.MakeGenericMethod(context.Type.GetGenericArguments()).Invoke(null, new object[] { context.Container, context.Name });
                    context.BuildComplete = true;
                }
            }
        }
    }
}
