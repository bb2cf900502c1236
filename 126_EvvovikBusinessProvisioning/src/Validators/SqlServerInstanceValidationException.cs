/*
 * An exception type that carries only a message, with no extra data and no inner exception.
 */
using System;

namespace Evvovik.Business.Provisioning.Validators
{
    public class SqlServerInstanceValidationException : Exception
    {
        #region Constructors

        public SqlServerInstanceValidationException(string message) : base(message)
        {
        }

        #endregion Constructors
    }
}
