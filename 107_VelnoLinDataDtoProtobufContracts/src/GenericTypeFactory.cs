/*
 * Creates instances of closed generic types whose constructors are chosen from the runtime
 * arguments and invoked through compiled delegates instead of reflection calls. A table built once
 * from the supported closed types holds, for each type, its public constructors grouped by
 * parameter count, each with a delegate compiled in advance. Create closes the generic base over
 * one type argument, looks up that closed type, picks a constructor for the arguments and invokes
 * its delegate. An instance built with the parameterless constructor has an empty table, so every
 * Create on it throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using VelnoLin.Data.Dto.Protobuf.Contracts.Tools;

namespace VelnoLin.Data.Dto.Protobuf.Contracts
{
    public class GenericTypeFactory
    {
        /// <summary>
        /// The first parameter receives the closed type, but the compiled bodies never read it; the
        /// second carries the constructor arguments in parameter order.
        /// </summary>
        public delegate object LateBoundConstructorDelegate(Type genericTargetType, object[] arguments);

        /// <summary>
        /// Keyed by the exact closed generic type, such as QueryElementSurrogate&lt;int&gt;; filled
        /// only in a constructor and never changed afterwards.
        /// </summary>
        private readonly IDictionary<Type, GenericTypeInfo> _ctorSignatureCacheTable;


        public GenericTypeFactory()
        {
            _ctorSignatureCacheTable = new Dictionary<Type, GenericTypeInfo>();
        }

        public GenericTypeFactory(IEnumerable<Type> supportedTypes)
        {
            // ToDictionary throws on a duplicate type, so each supported type must appear once.
            _ctorSignatureCacheTable = BuildGenericTypeCacheTable(supportedTypes);
        }

        /// <summary>
        /// Returns a new array copied from the keys on each read.
        /// </summary>
        public IReadOnlyList<Type> SupportedTypes => _ctorSignatureCacheTable.Keys.ToArray();


        /// <summary>
        /// Builds a generic cache table from the given type array
        /// </summary>
        private static IDictionary<Type, GenericTypeInfo> BuildGenericTypeCacheTable(IEnumerable<Type> types)
        {
            return types.ToDictionary(type => type, BuildGenericTypeCacheTable);
        }

        /// <summary>
        /// Builds a generic type cache from a single type
        /// </summary>
        private static GenericTypeInfo BuildGenericTypeCacheTable(Type type)
        {
            return new GenericTypeInfo(type, type.GetConstructors());
        }

        /// <summary>
        /// Genereates an instance of the given type with the supplied arguments
        /// </summary>
        public object Create(Type genericBaseType, Type genericTypeArg, params object[] arguments)
        {
            // Supports exactly one type argument; MakeGenericType throws if the base type takes a
            // different number of arguments or the argument breaks a constraint.
            var genericType = genericBaseType.MakeGenericType(new[] { genericTypeArg });
            // For example, base QueryElementSurrogate<> with argument int gives
            // QueryElementSurrogate<int>, whose cached three-parameter constructor is chosen and
            // then invoked with that closed type and the same argument array.
            return GetLateBoundConstructorDelegate(genericType, arguments)(genericType, arguments);
        }

        private LateBoundConstructorDelegate GetLateBoundConstructorDelegate(Type genericTargetType, object[] arguments)
        {
            if (_ctorSignatureCacheTable.TryGetValue(genericTargetType, out var targetGenericType))
            {
                return targetGenericType.GetLateBoundCtorDelegate(arguments);
            }

            // Thrown when the closed type was not among the supported types passed to the
            // constructor.
            throw new IndexOutOfRangeException($"Generic target type '{genericTargetType}' was not found in cache.");
        }

        private static IEnumerable<Type> GetTypes(IEnumerable<object> arguments)
        {
            foreach (var arg in arguments)
            {
                // A null argument has no runtime type, so it is reported as object; an exact match
                // then needs a parameter typed object.
                yield return arg?.GetType() ?? typeof(object);
            }
        }
        
        private static Expression[] CreateParameterExpressions(ConstructorInfo constructor, Expression argumentsParameter)
        {
            // Each parameter reads arguments[index] and casts it to the parameter type; for a
            // value-type parameter this unboxes, so a boxed int passed for a long parameter throws
            // InvalidCastException when the delegate runs.
            return constructor.GetParameters().Select((parameter, index) => Expression.Convert(Expression.ArrayIndex(argumentsParameter, Expression.Constant(index)), parameter.ParameterType)).ToArray();
        }

        private sealed class GenericTypeInfo
        {
            /// <summary>
            /// Groups constructors by parameter count; indexing a count with no constructors yields
            /// an empty sequence rather than throwing.
            /// </summary>
            private readonly ILookup<int, CachedConstructorInfo> _ctorCache;


            public GenericTypeInfo(Type instanceType, ConstructorInfo[] constructors)
            {
                InstanceType = instanceType ?? throw new ArgumentNullException(nameof(instanceType));
                _ctorCache = Initialize(constructors);
            }

            private Type InstanceType { get; }

            /// <summary>
            /// Gets the <see cref="LateBoundConstructorDelegate"/> matching the given constructor argument signature
            /// </summary>
            /// <param name="args"> Constructor signature arguments. </param>
            /// <exception cref="MissingMethodException"> Thrown when there is no matching constructor for the expected argument signature. </exception>
            /// <exception cref="IndexOutOfRangeException"> Thrown when no valid match could be found. </exception>
            public LateBoundConstructorDelegate GetLateBoundCtorDelegate(object[] args)
            {
                var expectedAgumentsLength = args.Count();
                // Arity is the first filter; argument types are only inspected when several
                // constructors share this count.
                var ctorsMatchingParamLength = _ctorCache[expectedAgumentsLength].ToList();

                if (!ctorsMatchingParamLength.Any())
                {
                    // No public constructor takes this many arguments.
                    throw new MissingMethodException($"No matching constructor found for type '{InstanceType.Name}'. Expected parameter count = ({expectedAgumentsLength})");
                }
                // Return the result if there is only one constructor with n args
                else if (ctorsMatchingParamLength.Count() == 1)
                {
                    // With a single candidate the argument types are not checked here; a mismatch
                    // surfaces as a cast exception when the delegate is invoked.
                    return ctorsMatchingParamLength.First().LateBoundConstructorDelegate;
                }

                // Runtime types of the arguments, with object standing in for nulls.
                var expectedCtorParamTypes = GetTypes(args).ToArray();

                // Exact match
                var exactMatches = ctorsMatchingParamLength.Where(ctor => ctor.MatchExact(expectedCtorParamTypes));

                // Materialised once so the count and the single read below do not re-run the
                // filter.
                var exactMatchesArray = exactMatches as CachedConstructorInfo[] ?? exactMatches.ToArray();

                if (exactMatchesArray.Count() == 1)
                {
                    return exactMatchesArray.Single().LateBoundConstructorDelegate;
                }

                // Falls back to the first constructor in declaration order whose parameters each
                // accept the argument, either as an instance or through Convert.ChangeType.
                var partialMatch = ctorsMatchingParamLength.FirstOrDefault(constructor => constructor.IsCompatibleWith(args));


                if (partialMatch != null)
                {
                    return partialMatch.LateBoundConstructorDelegate;
                }

                var errorParams = string.Join(", ", expectedCtorParamTypes.Select(param => param.Name));

                // Reached when several constructors share the arity and none matches exactly or by
                // conversion.
                throw new IndexOutOfRangeException($"No matching constructor with parameter types '({errorParams})' was found in cache.");
            }

            private static ILookup<int, CachedConstructorInfo> Initialize(IEnumerable<ConstructorInfo> constructors)
            {
                // Every constructor's delegate is compiled here, up front, so the compilation cost
                // is paid when the table is built, not on each Create.
                return constructors.Select(constructor => new
                {
                    LateBoundMethod = BuildLateBoundMethod(constructor),
                    ParameterTypes = constructor.GetParameters().ToArray(parameter => parameter.ParameterType)
                }).ToLookup(constructorInfo => constructorInfo.ParameterTypes.Count(), constructorInfo => new CachedConstructorInfo(constructorInfo.ParameterTypes, constructorInfo.LateBoundMethod));
            }

            private static LateBoundConstructorDelegate BuildLateBoundMethod(ConstructorInfo constructorInfo)
            {
                var target = Expression.Parameter(typeof(object), "target");
                var arguments = Expression.Parameter(typeof(object[]), "arguments");

                var body = Expression.New(constructorInfo, CreateParameterExpressions(constructorInfo, arguments));

                // Produces (target, arguments) => new T((P0)arguments[0], (P1)arguments[1], ...);
                // target is declared only to fit the delegate signature.
                return Expression.Lambda<LateBoundConstructorDelegate>(body, target, arguments).Compile();
            }


            private sealed class CachedConstructorInfo
            {
                public CachedConstructorInfo(Type[] parameterTypes, LateBoundConstructorDelegate lateBoundConstructorDelegate)
                {
                    ParameterTypes = parameterTypes;
                    LateBoundConstructorDelegate = lateBoundConstructorDelegate;
                }

                private Type[] ParameterTypes { get; }

                public LateBoundConstructorDelegate LateBoundConstructorDelegate { get; }


                public bool IsCompatibleWith(object[] callingArguments)
                {
                    if (ParameterTypes.Count() != callingArguments.Count())
                    {
                        return false;
                    }

                    // IsInstanceOfType returns false for a null argument, so a null is accepted
                    // only if CanCastTo succeeds for it.
                    return ParameterTypes.Zip(callingArguments, (our, their) => new
                    {
                        Our = our,
                        Their = their
                    }).All(compare => compare.Our.IsInstanceOfType(compare.Their) || CanCastTo(compare.Our, compare.Their));
                }

                private static bool CanCastTo(Type targetType, object callingArgument)
                {
                    try
                    {
                        // ChangeType is used only as a test; a failed conversion of any kind
                        // counts as incompatible, and the converted value is discarded.
                        var _ = Convert.ChangeType(callingArgument, targetType);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                public bool MatchExact(IEnumerable<Type> callingArgumentTypes)
                {
                    // Requires identical types in order; an argument of a derived type does not
                    // exactly match a parameter of its base type.
                    return ParameterTypes.SequenceEqual(callingArgumentTypes);
                }
            }
        }
    }
}
