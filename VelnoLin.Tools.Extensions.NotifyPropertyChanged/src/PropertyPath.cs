using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged
{
    /// <summary>
    /// Reads the property names of a path from an expression.
    /// </summary>
    internal static class PropertyPath
    {
        /// <summary>
        /// The member names from <paramref name="source"/> to the end of <paramref name="body"/>: the members applied to
        /// the lambda parameter, or, for a path that does not start at the parameter, the members after the
        /// sub-expression that yields <paramref name="source"/>.
        /// </summary>
        public static IList<string> FromExpression(Expression body, object source)
        {
            var members = new List<MemberExpression>();
            var current = StripConvert(body);
            while (current is MemberExpression member)
            {
                members.Insert(0, member);
                current = StripConvert(member.Expression);
            }

            if (members.Count == 0)
            {
                throw new ArgumentException($"'{body}' is no property path.");
            }

            if (current is ParameterExpression)
            {
                return members.ConvertAll(m => m.Member.Name);
            }

            // The path starts at a captured variable or field: find the member that yields the source.
            for (var i = 0; i < members.Count; i++)
            {
                var value = Evaluate(members[i]);
                if (ReferenceEquals(value, source))
                {
                    return members.GetRange(i + 1, members.Count - i - 1).ConvertAll(m => m.Member.Name);
                }
            }

            throw new ArgumentException($"'{body}' does not start at the given source.");
        }

        public static string LastName(LambdaExpression expression)
        {
            var body = StripConvert(expression.Body);
            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }

            throw new ArgumentException($"'{expression}' is no property.");
        }

        public static object GetValue(object instance, string propertyName)
        {
            if (instance == null)
            {
                return null;
            }

            var property = instance.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property != null)
            {
                return property.GetValue(instance);
            }

            var field = instance.GetType().GetField(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                return field.GetValue(instance);
            }

            // Explicitly implemented interface property.
            foreach (var @interface in instance.GetType().GetInterfaces())
            {
                var interfaceProperty = @interface.GetProperty(propertyName);
                if (interfaceProperty != null)
                {
                    return interfaceProperty.GetValue(instance);
                }
            }

            return null;
        }

        private static object Evaluate(Expression expression)
        {
            try
            {
                return Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile()();
            }
            catch (InvalidOperationException)
            {
                // Depends on a lambda parameter: cannot be the captured source.
                return null;
            }
        }

        private static Expression StripConvert(Expression expression)
        {
            while (expression is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked || unary.NodeType == ExpressionType.TypeAs))
            {
                expression = unary.Operand;
            }

            return expression;
        }
    }

    /// <summary>
    /// One attachment: follows a property path from a source and calls back when any part of it changes.
    /// </summary>
    internal sealed class PathSubscription : IDisposable
    {
        private readonly IList<string> _path;
        private readonly Action _callback;
        private readonly List<INotifyPropertyChanged> _attached = new List<INotifyPropertyChanged>();
        private readonly List<PropertyChangedEventHandler> _handlers = new List<PropertyChangedEventHandler>();
        private bool _disposed;

        public PathSubscription(object source, IList<string> path, Action callback)
        {
            Source = source ?? throw new ArgumentNullException(nameof(source));
            _path = path;
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            AttachFrom(0, source);
        }

        public object Source { get; }

        public void Dispose()
        {
            _disposed = true;
            DetachFrom(0);
        }

        private void AttachFrom(int level, object instance)
        {
            for (var i = level; i < _path.Count && instance != null; i++)
            {
                if (instance is INotifyPropertyChanged notifying)
                {
                    var index = i;
                    PropertyChangedEventHandler handler = (sender, args) => OnChanged(index, sender, args);
                    notifying.PropertyChanged += handler;
                    _attached.Add(notifying);
                    _handlers.Add(handler);
                }
                else
                {
                    // Levels are kept aligned with the path; a non-notifying object is a gap.
                    _attached.Add(null);
                    _handlers.Add(null);
                }

                instance = PropertyPath.GetValue(instance, _path[i]);
            }
        }

        private void DetachFrom(int level)
        {
            for (var i = _attached.Count - 1; i >= level; i--)
            {
                if (_attached[i] != null)
                {
                    _attached[i].PropertyChanged -= _handlers[i];
                }

                _attached.RemoveAt(i);
                _handlers.RemoveAt(i);
            }
        }

        private void OnChanged(int level, object sender, PropertyChangedEventArgs args)
        {
            if (_disposed || (!string.IsNullOrEmpty(args.PropertyName) && args.PropertyName != _path[level]))
            {
                return;
            }

            if (level < _path.Count - 1)
            {
                // An object along the path changed: follow the path from the new one.
                DetachFrom(level + 1);
                AttachFrom(level + 1, PropertyPath.GetValue(sender, _path[level]));
            }

            _callback();
        }
    }
}
