/*
 * Turns the public methods marked with CommandFactoryMethodAttribute on a set of command factory
 * objects into a lookup from each method's declared return type to a parameterless delegate that
 * calls that method on its factory instance. It checks that every marked method returns an
 * ICommand and that no command type is produced by more than one method, and throws
 * InvalidOperationException otherwise. A second helper reads the CommandDescriptionAttribute text
 * of a command type through a deferred delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.Attributes;
using Evvovik.Business.Provisioning.Commands.Factories;

namespace Evvovik.Business.Provisioning.Extensions
{
    public static class CommandFactoryExtensions
    {
        /// <summary>
        /// Pairs each factory instance with its runtime type and its marked methods. GetMethods
        /// returns public methods only, and IsDefined with inherit set to false counts only
        /// attributes declared on the method itself.
        /// </summary>
        internal static IReadOnlyDictionary<Type, Func<ICommand>> BuildFactoryMethodDictionary(
            this IEnumerable<IContextualCommandFactory> commandFactoryInstances)
        {
            var commandFactoryMethodDictionary = commandFactoryInstances
                .Select(instance => new { CommandFactoryType = instance.GetType(), CommandFactoryInstance = instance })
                .Select(commandFactory => new
                {
                    commandFactory.CommandFactoryType,
                    commandFactory.CommandFactoryInstance,
                    FactoryMethods = commandFactory.CommandFactoryType
                        .GetMethods()
                        .Where(method => method.IsDefined(typeof(CommandFactoryMethodAttribute), false)).ToArray()
                })
                .ToArray();

            var methodsWithWrongReturnTypeByType = commandFactoryMethodDictionary.Where(methodByType =>
                methodByType.FactoryMethods.Any(method => !typeof(ICommand).IsAssignableFrom(method.ReturnType)))
                .ToArray();

            if (methodsWithWrongReturnTypeByType.Any())
            {
                var methodByType = methodsWithWrongReturnTypeByType.First();
                var factoryMethod = methodByType.FactoryMethods.First();
                throw new InvalidOperationException(
                    $"The return type '{factoryMethod.ReturnType.Name}' of '{methodByType.CommandFactoryType.Name}.{factoryMethod.Name}') is not implementing the {nameof(ICommand)} contract.");
            }

            // Flattens the data to one entry per marked method. The key is the method's declared
            // return type, not whatever runtime type the method later creates.
            var commandFactoryDictionary = commandFactoryMethodDictionary
                .SelectMany(methodByType => methodByType.FactoryMethods.Select(factoryMethod => new
                {
                    factoryMethod.ReturnType,
                    methodByType.CommandFactoryInstance,
                    methodByType.CommandFactoryType,
                    FactoryMethod = factoryMethod
                }))
                .ToArray();

            // Groups the entries by return type and takes the first group with more than one
            // entry. For example, if two factories each have a method returning the same command
            // type, that group is returned here and the method throws below. If no group has more
            // than one entry, FirstOrDefault gives null.
            var ambiguousCommandFactoryMethods = commandFactoryDictionary
                .ToLookup(keySel => keySel.ReturnType, valSel => new
                {
                    valSel.CommandFactoryInstance,
                    valSel.CommandFactoryType,
                    valSel.FactoryMethod
                })
                .FirstOrDefault(lu => lu.Count() > 1);

            if (ambiguousCommandFactoryMethods == null || !ambiguousCommandFactoryMethods.Any())
            {
                // Every return type is unique at this point, so ToDictionary cannot hit a
                // duplicate key.
                return commandFactoryDictionary.ToDictionary(
                    keySel => keySel.ReturnType,
                    valSel => valSel.FactoryMethod.ToCommandFactory(valSel.CommandFactoryInstance));
            }

            var commandType = ambiguousCommandFactoryMethods.Key.Name;
            // Each candidate is written as the factory type's full name followed by the method
            // name, and the candidates are joined with " and ".
            var candidates = ambiguousCommandFactoryMethods
                .Select(sel => $"{sel.CommandFactoryType}.{sel.FactoryMethod.Name}");
            var joinedCandidates = string.Join(" and ", candidates);

            throw new InvalidOperationException(
                $"The are multiple command factories providing the capability to create a command of type '{commandType}'. Candidates are '{joinedCandidates}'.");
        }

        /// <summary>
        /// Checks for the attribute when the delegate is created, so a command type without a
        /// description fails right away. The attribute value itself is read again each time the
        /// returned delegate runs.
        /// </summary>
        public static Func<string> CreateCommandDescriptionFactory(this Type commandType)
        {
            if (Attribute.IsDefined(commandType, typeof(CommandDescriptionAttribute)))
            {
                return () => commandType.GetCustomAttribute<CommandDescriptionAttribute>().Description;
            }

            throw new Exception(string.Format("Unable to extract command description for command type '{0}'",
                commandType));
        }

        /// <summary>
        /// Binds the method to the given factory instance as a Func&lt;ICommand&gt;. CreateDelegate
        /// requires the method to take no parameters and to have a return type that fits ICommand,
        /// so a marked method with parameters fails at this point.
        /// </summary>
        private static Func<ICommand> ToCommandFactory(
            this MethodInfo methodInfo,
            object instance) => (Func<ICommand>) Delegate.CreateDelegate(
            typeof(Func<ICommand>),
            instance,
            methodInfo);
    }
}
