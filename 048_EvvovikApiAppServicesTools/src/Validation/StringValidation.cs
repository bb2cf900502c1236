/*
 * Checks one string property. Each fluent call switches on one rule, and Validate reads the
 * property by reflection and runs every switched-on rule on its own, so one value can collect
 * several messages. The constructor is internal, so outside code gets instances through
 * Validator.StringProp.
 */
using System;
using System.Reflection;

namespace Evvovik.Api.AppServicesTools.Validation
{
    public class StringValidation : Validation
    {
        private readonly PropertyInfo _property;
        private bool _notNullOrWhitespace;
        private bool _isUriCompatible;
        private bool _isValidAbsoluteUri;
        private bool _isNullOrValidAbsoluteUri;

        internal StringValidation(PropertyInfo property)
        {
            _property = property;
        }

        public StringValidation NotNullOrWhitespace()
        {
            _notNullOrWhitespace = true;
            return this;
        }

        /// <summary>
        /// Is valid or null. In other words, if value is present is must be valid.
        /// </summary>
        public StringValidation IsCompatibleUriPart()
        {
            _isUriCompatible = true;
            return this;
        }

        public StringValidation IsValidAbsoluteUri()
        {
            _isValidAbsoluteUri = true;
            return this;
        }

        public StringValidation IsNullOrValidAbsoluteUri()
        {
            _isNullOrValidAbsoluteUri = true;
            return this;
        }

        internal override ValidationResult Validate(object instance)
        {
            // A property value that is not a string is treated as null.
            var value = _property.GetValue(instance) as string;

            var validationResult = new ValidationResult();
            // Null, empty and whitespace-only values such as "   " all fail.
            if (_notNullOrWhitespace && string.IsNullOrWhiteSpace(value))
            {
                validationResult.Violate($"Value of '{_property.DeclaringType.Name}.{_property.Name}' must not be null or empty.");
            }

            // Blank values skip this rule; other values must be well-formed relative URIs, so "a
            // b" fails because of its unescaped space.
            if (_isUriCompatible && !string.IsNullOrWhiteSpace(value) && !Uri.IsWellFormedUriString(value, UriKind.Relative))
            {
                validationResult.Violate($"Value of '{_property.DeclaringType.Name}.{_property.Name}' cannot be used in URIs.");
            }

            // Null fails here because Uri.IsWellFormedUriString returns false for null, so with
            // NotNullOrWhitespace also on, a null value gets two messages.
            if (_isValidAbsoluteUri && !Uri.IsWellFormedUriString(value, UriKind.Absolute))
            {
                validationResult.Violate($"Value of '{_property.DeclaringType.Name}.{_property.Name}' is not an valid absolute URI.");
            }

            // Unlike the rule above, this one accepts null; an empty string is still checked and
            // fails.
            if (_isNullOrValidAbsoluteUri && value != null)
            {
                if (!Uri.IsWellFormedUriString(value, UriKind.Absolute))
                {
                    validationResult.Violate($"Value of '{_property.DeclaringType.Name}.{_property.Name}' is not an valid absolute URI.");
                }
            }

            return validationResult;
        }
    }
}
