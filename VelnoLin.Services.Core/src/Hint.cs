namespace VelnoLin.Services.Core
{
    /// <summary>The weight of a <see cref="Hint"/>.</summary>
    public enum HintCategory
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// A message a service call hands back with its response.
    /// </summary>
    public class Hint
    {
        public Hint(HintCategory category, string message)
        {
            Category = category;
            Message = message;
        }

        public HintCategory Category { get; }

        public string Message { get; }

        public override string ToString()
        {
            return $"{Category}: {Message}";
        }
    }
}
