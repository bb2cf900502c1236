namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Turns an <see cref="ErrorDescriptor"/> into a message for the user.
    /// </summary>
    public interface IMessageResolver
    {
        string ResolveUserMessageFrom(ErrorDescriptor errorDescriptor);
    }
}
