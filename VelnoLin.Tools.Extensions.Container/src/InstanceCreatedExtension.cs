using System;
using System.Collections.Generic;
using Unity.Builder;
using Unity.Extension;
using Unity.Strategies;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    /// Unity extension that reports every instance built by the container to the registered handlers.
    /// </summary>
    internal sealed class InstanceCreatedExtension : UnityContainerExtension
    {
        private readonly List<Action<OwsInterceptionInfo>> _handlers = new List<Action<OwsInterceptionInfo>>();

        public void Add(Action<OwsInterceptionInfo> handler)
        {
            lock (_handlers)
            {
                _handlers.Add(handler);
            }
        }

        protected override void Initialize()
        {
            // At PostInitialization the instance is constructed and injected, so handlers see it
            // fully built.
            Context.Strategies.Add(new InstanceCreatedStrategy(this), UnityBuildStage.PostInitialization);
        }

        private void Notify(object instance, Type type, string name)
        {
            Action<OwsInterceptionInfo>[] handlers;
            lock (_handlers)
            {
                // Copied under the lock so handlers run outside it and may add handlers. A handler
                // added during a notification is called from the next instance on.
                handlers = _handlers.ToArray();
            }

            var info = new OwsInterceptionInfo(instance, type, name);
            foreach (var handler in handlers)
            {
                // An exception from a handler stops the later handlers and leaves the resolve that
                // built the instance.
                handler(info);
            }
        }

        private sealed class InstanceCreatedStrategy : BuilderStrategy
        {
            private readonly InstanceCreatedExtension _owner;

            public InstanceCreatedStrategy(InstanceCreatedExtension owner)
            {
                _owner = owner;
            }

            public override void PostBuildUp(ref BuilderContext context)
            {
                // Existing is null when nothing was built, so no handler is called.
                if (context.Existing != null)
                {
                    _owner.Notify(context.Existing, context.RegistrationType, context.Name);
                }
            }
        }
    }
}
