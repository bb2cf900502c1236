/*
 * Collects command types in the order they are emitted. A caller can skip an entry by passing a
 * condition, which is evaluated immediately and only once, and Build hands out the collected
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    public class CommandPrototypeChainBuilder
    {
        private readonly IList<Type> _commands = new List<Type>();

        public CommandPrototypeChainBuilder Emit<TCommand>() where TCommand : ICommand
        {
            _commands.Add(typeof(TCommand));
            return this;
        }

        public CommandPrototypeChainBuilder Emit<TCommand>(Func<bool> condition) where TCommand : ICommand
        {
            if (condition())
            {
                _commands.Add(typeof(TCommand));
            }
            return this;
        }

        public IReadOnlyCollection<Type> Build()
        {
            // Returns a copy, so later Emit calls do not change a list that was already built.
            return _commands.ToList();
        }
    }
}
