using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors
{
    /// <summary>
    /// The outcome of processing one token.
    /// </summary>
    public class TokenProcessResult
    {
        public ISlidaToken Token { get; set; }

        public bool Success { get; set; }

        /// <summary>
        /// Why processing failed; null on success.
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// Processes tokens of any type.
    /// </summary>
    public interface ISlidaTokenProcessor
    {
        IEnumerable<TokenProcessResult> Process(IEnumerable<ISlidaToken> tokens);
    }

    /// <summary>
    /// Processes tokens of one type.
    /// </summary>
    public interface ISlidaTokenProcessor<in T> where T : ISlidaToken
    {
        IEnumerable<TokenProcessResult> Process(IEnumerable<T> tokens);
    }
}
