using System;
using System.Collections.Generic;
using System.Globalization;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// The outcome of a service call: whether it succeeded, the error when it did not, and hints.
    /// </summary>
    public interface IResponse
    {
        bool Succeeded { get; set; }

        ErrorDescriptor ErrorDescriptor { get; set; }

        ICollection<Hint> Hints { get; }

        void AppendInfo(string format, params object[] args);

        void AppendWarning(string format, params object[] args);

        void AppendError(string format, params object[] args);

        void AppendError(Exception exception);
    }

    /// <summary>
    /// A response that carries a result.
    /// </summary>
    public interface IResponse<TResult> : IResponse
    {
        TResult Result { get; set; }
    }

    /// <inheritdoc />
    public class Response : IResponse
    {
        public bool Succeeded { get; set; }

        public ErrorDescriptor ErrorDescriptor { get; set; }

        public ICollection<Hint> Hints { get; } = new List<Hint>();

        public void AppendInfo(string format, params object[] args)
        {
            Hints.Add(new Hint(HintCategory.Info, Format(format, args)));
        }

        public void AppendWarning(string format, params object[] args)
        {
            Hints.Add(new Hint(HintCategory.Warning, Format(format, args)));
        }

        /// <summary>
        /// Adds an error hint; the response no longer counts as succeeded.
        /// </summary>
        public void AppendError(string format, params object[] args)
        {
            Succeeded = false;
            Hints.Add(new Hint(HintCategory.Error, Format(format, args)));
        }

        /// <summary>
        /// Adds an error hint with the exception's type and message (and those of its inner exceptions).
        /// </summary>
        public void AppendError(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            var message = $"{exception.GetType().Name}: {exception.Message}";
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                message += $" ---> {inner.GetType().Name}: {inner.Message}";
            }

            AppendError("{0}", message);
        }

        /// <summary>
        /// Takes over the hints of another response and, when that one failed, its failure and error.
        /// </summary>
        public void CopyFrom(IResponse other)
        {
            if (other == null)
            {
                return;
            }

            foreach (var hint in other.Hints)
            {
                Hints.Add(hint);
            }

            if (!other.Succeeded)
            {
                Succeeded = false;
                ErrorDescriptor = other.ErrorDescriptor ?? ErrorDescriptor;
            }
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format ?? string.Empty : string.Format(CultureInfo.InvariantCulture, format ?? string.Empty, args);
        }
    }

    /// <inheritdoc cref="IResponse{TResult}" />
    public class Response<TResult> : Response, IResponse<TResult>
    {
        public TResult Result { get; set; }

        /// <summary>
        /// A failed response without result: the message and the exception as error hints.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, string message)
        {
            var response = new Response<TResult>();
            response.AppendError(message);
            response.AppendError(exception);
            return response;
        }
    }
}
