/*
 * Checks the element count of one array property on an object. The optional minimum and maximum
 * are set fluently, and Validate reads the property by reflection and records a message for each
 * bound that is broken.
 */
using System;
using System.Reflection;

namespace Evvovik.Api.AppServicesTools.Validation
{
    public class ArrayValidation<T> : Validation
    {
        private readonly PropertyInfo _property;
        /// <summary>
        /// Null means the bound is not checked; a later call to the same setter replaces the
        /// earlier value.
        /// </summary>
        private int? _minNumOfElements;
        private int? _maxNumOfElements;

        public ArrayValidation(PropertyInfo property)
        {
            _property = property;
        }

        public ArrayValidation<T> ContainsAMinimumOf(int numOfElements)
        {
            _minNumOfElements = numOfElements;
            return this;
        }

        public ArrayValidation<T> ContainsAMaximumOf(int numOfElements)
        {
            _maxNumOfElements = numOfElements;
            return this;
        }

        internal override ValidationResult Validate(object instance)
        {
            // A property value that is not an array is treated like null.
            var value = _property.GetValue(instance) as Array;

            var validationResult = new ValidationResult();
            if (_minNumOfElements.HasValue)
            {
                // With a minimum set, a missing array fails, and with minimum 2 a one-element
                // array fails too.
                if (value == null)
                {
                    validationResult.Violate(
                        $"Value of '{_property.DeclaringType.Name}.{_property.Name}' must contain at least {_minNumOfElements.Value} values.");
                }
                else if (value.Length < _minNumOfElements.Value)
                {
                    validationResult.Violate(
                        $"Value of '{_property.DeclaringType.Name}.{_property.Name}' must contain at least {_minNumOfElements.Value} values.");
                }
            }

            // A null array passes the maximum check.
            if (_maxNumOfElements.HasValue && value != null)
            {
                if (value.Length > _maxNumOfElements.Value)
                {
                    validationResult.Violate(
                        $"Value of '{_property.DeclaringType.Name}.{_property.Name}' must contain a maximum of {_maxNumOfElements.Value} values.");
                }
            }

            return validationResult;
        }
    }
}
