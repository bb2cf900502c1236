using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    public static class ResponseExtensions
    {
        public static TResult GetResult<TResult>(this IResponse<TResult> response)
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            return response.Result;
        }

        /// <summary>
        /// Returns the transition step's result as the step's own response data type. Fails when
        /// there is no result or it is of another type.
        /// </summary>
        public static TResponseData GetTransitionResponseData<TResponseData>(this IResponse<TransitionResponseData> response)
            where TResponseData : TransitionResponseData
        {
            var result = response.GetResult();
            if (result == null)
            {
                throw new InvalidOperationException($"The response carries no {typeof(TResponseData).Name}.");
            }

            if (!(result is TResponseData typed))
            {
                throw new InvalidCastException($"Expected response data of type '{typeof(TResponseData).Name}' but got '{result.GetType().Name}'.");
            }

            return typed;
        }

        /// <summary>
        /// Appends each message as an error (which marks the response failed) and returns the same
        /// response. No messages leave the response as it is.
        /// </summary>
        public static IResponse<TResult> AppendError<TResult>(this IResponse<TResult> response, IEnumerable<string> errorMessages)
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            if (errorMessages != null)
            {
                foreach (var message in errorMessages)
                {
                    response.AppendError("{0}", message);
                }
            }

            return response;
        }
    }
}
