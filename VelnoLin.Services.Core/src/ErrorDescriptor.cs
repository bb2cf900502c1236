namespace VelnoLin.Services.Core
{
    /// <summary>
    /// An error as a component code and an error code within that component; <see cref="IMessageResolver"/>
    /// turns it into a user message.
    /// </summary>
    public class ErrorDescriptor
    {
        public ErrorDescriptor(int componentCode, int errorCode)
        {
            ComponentCode = componentCode;
            ErrorCode = errorCode;
        }

        public int ComponentCode { get; }

        public int ErrorCode { get; }

        public override string ToString()
        {
            return $"Component {ComponentCode}, error {ErrorCode}";
        }
    }
}
