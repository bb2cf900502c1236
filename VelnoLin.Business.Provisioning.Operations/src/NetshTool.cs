namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Quotes the values of the Windows network shell's (netsh.exe) arguments; netsh runs through <see cref="SystemTool.Run"/>.
    /// </summary>
    internal static class NetshTool
    {
        public static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }
    }
}
