using System;
using VelnoLin.Services.Core;

namespace VelnoLin.Services.ProvisioningService.Contracts
{
    public static class ResponseExtensions
    {
        /// <summary>
        /// The result of a succeeded response; throws when the service reported a failure, with
        /// the error hints (or the error descriptor) as message.
        /// </summary>
        public static TResult GetResult<TResult>(this Response<TResult> response)
        {
            if (response == null)
                throw new ArgumentNullException(nameof(response));

            if (!response.Succeeded)
            {
                var errors = response.Hints.GetMessageOfType(HintCategory.Error, Environment.NewLine);
                if (string.IsNullOrEmpty(errors))
                    errors = response.ErrorDescriptor?.ToString() ?? "The service call failed.";
                throw new InvalidOperationException(errors);
            }

            return response.Result;
        }
    }
}
