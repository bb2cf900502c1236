namespace Evvovik.Api.Planning.V5.Internal.Framework
{
    /// <summary>
    /// Both properties have private setters and are never assigned here, so they stay null.
    /// </summary>
    internal class OwsHostContainer
    {
        internal OwsExtensionHost Host { get; private set; }
        internal IApiClientModule ClientModule { get; private set; }
    }
}
