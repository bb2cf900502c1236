/*
 * Collects violation messages from rules; merging builds a new result, and
 * ThrowHttpExceptionIfViolated turns any messages into one 400 response.
 */
using System.Collections.Generic;
using System.Linq;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServicesTools.Validation
{
    public class ValidationResult
    {
        private readonly List<string> _violations = new List<string>();

        internal ValidationResult()
        {
        }

        internal void Violate(string message)
        {
            _violations.Add(message);
        }

        internal ValidationResult MergeWith(ValidationResult other)
        {
            // Neither input is changed; this result's messages come first, then other's.
            var merged = new ValidationResult();
            merged._violations.AddRange(this._violations);
            merged._violations.AddRange(other._violations);
            return merged;
        }
        public void ThrowHttpExceptionIfViolated()
        {
            if (_violations.Any())
            {
                // The messages are comma-joined after "Wrong parameter names/values: ".
                throw HttpExtensions.BadRequestException(_violations);
            }
        }
    }
}
