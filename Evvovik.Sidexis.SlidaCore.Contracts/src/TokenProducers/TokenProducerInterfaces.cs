using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers
{
    /// <summary>
    /// Makes a token from its raw form.
    /// </summary>
    public interface ISlidaTokenFactory<in T>
    {
        ISlidaToken ProduceToken(T content);
    }

    /// <summary>
    /// Reads the tokens of a mailbox and sorts out those this station can't or needn't process.
    /// </summary>
    public interface ITokenParser
    {
        List<TokenEntry> UnprocessableTokens { get; }

        List<string> ParsingErrors { get; }

        List<string> ParsingInfos { get; }

        List<TokenEntry> StationIrrelevantTokenEntries { get; }

        List<ISlidaToken> ExpiredTokens { get; }

        /// <summary>
        /// The tokens this station processes.
        /// </summary>
        List<TokenEntry> Parse();
    }
}
