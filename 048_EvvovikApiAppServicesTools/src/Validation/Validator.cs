/*
 * Collects property rules for T and runs them together. StringProp and ArrayProp resolve the
 * property from a lambda, register a rule and return it for fluent setup. Validate runs every rule
 * against one instance and merges the messages in registration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Evvovik.Api.AppServicesTools.Validation
{
    public class Validator<T>
    {
        private readonly List<Validation> _validations = new List<Validation>();

        public StringValidation StringProp(Expression<Func<T, string>> propertyExpression)
        {
            var stringProp = new StringValidation(GetPropertyInfo(propertyExpression));
            _validations.Add(stringProp);
            return stringProp;
        }

        public ArrayValidation<TElement> ArrayProp<TElement>(Expression<Func<T, TElement[]>> propertyExpression)
        {
            var arrayProp = new ArrayValidation<TElement>(GetPropertyInfo(propertyExpression));
            _validations.Add(arrayProp);
            return arrayProp;
        }

        private static PropertyInfo GetPropertyInfo<TProp>(Expression<Func<T, TProp>> propertyExpression)
        {
            var propertyExpressionBody = propertyExpression.Body as MemberExpression;
            // Only a plain member access such as x => x.Name passes; x => x.Name.Trim() is a
            // method call and throws.
            if (propertyExpressionBody == null)
                throw new Exception("'propertyExpression' should be a member expression");

            var propertyName = propertyExpressionBody.Member.Name;

            // Only the last member name is used, and it is looked up on T, so x => x.Address.City
            // looks for City on T.
            var propertyInfo = typeof(T).GetProperty(propertyName);
            if (propertyInfo == null)
                throw new Exception(string.Format("No public property with name '{0}' was found on type '{1}'.", propertyName, typeof(T).Name));

            return propertyInfo;
        }

        public ValidationResult Validate(T instance)
        {
            // Aggregate has no seed, so this throws InvalidOperationException when no rules are
            // registered.
            return _validations.Select(rule => rule.Validate(instance)).Aggregate((curr, next) => curr.MergeWith(next));
        }
    }
}
