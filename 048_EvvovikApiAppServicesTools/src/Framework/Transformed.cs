/*
 * Holds either a converted value or the names of the parameters that failed; reading Value on a
 * failure throws a 400 listing those names through HttpExtensions.BadRequestException.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.AppServicesTools.Framework
{
    [Obsolete("Refactoring candidate")]
    public class Transformed<T>
    {
        private readonly T _value;
        [Obsolete("Refactoring candidate")]
        public Transformed(T value)
            : this()
        {
            _value = value;
            Success = true;
        }

        /// <summary>
        /// Both constructors run this, so a success always carries an empty name list.
        /// </summary>
        private Transformed()
        {
            FailedParameterNames = new string[0];
        }

        public T Value
        {
            get
            {
                if (!Success)
                {
                    throw HttpExtensions.BadRequestException(FailedParameterNames);
                }

                return _value;
            }
        }

        public bool Success { get; }

        public IEnumerable<string> FailedParameterNames { get; private set; }

        [Obsolete("Refactoring candidate")]
        public static Transformed<T> Failed(params string[] parameterNames)
        {
            // Uses the private constructor, so Success stays false; calling with no names gives an
            // empty list.
            return new Transformed<T>
            {
                FailedParameterNames = parameterNames
            };
        }
    }
}
