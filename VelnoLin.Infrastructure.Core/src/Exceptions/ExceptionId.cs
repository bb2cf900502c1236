namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// The error codes of an error descriptor whose category is a kind of exception.
    /// </summary>
    public enum ExceptionId
    {
        Unknown = 0,
        NotFound = 1,
        NotSupported = 2,
        InvalidOperation = 3
    }

    /// <summary>
    /// The component codes of error descriptors that name no component of their own.
    /// </summary>
    public static class ErrorCategory
    {
        public const int Unknown = 0;
    }
}
