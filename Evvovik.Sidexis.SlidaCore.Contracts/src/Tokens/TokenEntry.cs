namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// A token together with the raw data it was read from, and whether it could be read.
    /// </summary>
    public class TokenEntry
    {
        public TokenEntry(ISlidaToken token, byte[] data, bool isValid)
        {
            Token = token;
            Data = data;
            IsValid = isValid;
        }

        public ISlidaToken Token { get; set; }

        public byte[] Data { get; }

        public bool IsValid { get; }
    }
}
