/*
 * Exception whose message is shown directly as the share validation result.
 */
namespace Evvovik.Business.Provisioning.Validators
{
    using System;

    public class ShareValidationException : Exception
    {
        public ShareValidationException(string message) : base(message)
        {
        }
    }
}
