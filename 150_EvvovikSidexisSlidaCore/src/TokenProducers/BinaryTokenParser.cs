/*
 * Turns a list of raw byte tokens into typed tokens and sorts them into buckets. Each byte array
 * goes through SlidaBinaryTokenFactory and then through an ordered chain of type checks, where the
 * first match decides the bucket. Tokens this station should handle are returned by Parse.
 * Unknown, undeserializable, expired and other-station tokens are collected in the public lists,
 * which Parse fills and never clears, so a second call appends to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.SlidaCore.Contracts.Exceptions;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProducers
{
    public class BinaryTokenParser : ITokenParser
    {
        private readonly List<byte[]> _binaryTokens;
        private readonly string _stationName;
        private SlidaBinaryTokenFactory _binaryTokenFactory;

        /// <summary>
        ///     Initializes a new instance of the <see cref="BinaryTokenParser" /> class.
        /// </summary>
        /// <param name="encoding">The encoding.</param>
        /// <param name="containsNewlineBytes">if set to <c>true</c> [contains newline bytes].</param>
        /// <param name="binaryTokens">The binary tokens.</param>
        /// <param name="stationName">Name of the station.</param>
        /// <exception cref="System.ArgumentNullException">stationName</exception>
        public BinaryTokenParser(System.Text.Encoding encoding, bool containsNewlineBytes, List<Byte[]> binaryTokens,
            string stationName)
        {
            if (string.IsNullOrWhiteSpace(stationName))
                throw new ArgumentNullException(nameof(stationName));

            _binaryTokens = binaryTokens;
            _stationName = stationName;
            ExpiredTokens = new List<ISlidaToken>();
            UnprocessableTokens = new List<TokenEntry>();
            ParsingErrors = new List<string>();
            ParsingInfos = new List<string>();
            StationIrrelevantTokenEntries = new List<TokenEntry>();
            _binaryTokenFactory = new SlidaBinaryTokenFactory(encoding, containsNewlineBytes);
        }

        public List<TokenEntry> UnprocessableTokens { get; private set; }

        public List<string> ParsingErrors { get; private set; }

        public List<string> ParsingInfos { get; private set; }

        public List<TokenEntry> StationIrrelevantTokenEntries { get; private set; }

        public List<ISlidaToken> ExpiredTokens { get; private set; }

        public List<TokenEntry> Parse()
        {
            var tokenEntries = new List<TokenEntry>();
            // Only SlidaInvalidDataException is caught per token; any other exception from the
            // factory ends the whole Parse call.
            foreach (var binaryToken in _binaryTokens)
                try
                {
                    var slidaToken = _binaryTokenFactory.ProduceToken(binaryToken);
                    ParsingInfos.Add(string.Format("Parsed SLIDA Token with Type='{0}'. Content='{1}'.",
                        slidaToken.GetType(), slidaToken));

                    if (slidaToken is UnknownToken)
                    {
                        UnprocessableTokens.Add(new TokenEntry(slidaToken, (slidaToken as UnknownToken).Content, false));
                        continue;
                    }
                    // The expiry check comes before the type checks, so an expired IToken or
                    // station token goes to ExpiredTokens and to no other list.
                    if (slidaToken is IExpiringToken && !(slidaToken as IExpiringToken).IsTokenUpToDate())
                    {
                        ExpiredTokens.Add(slidaToken);
                        continue;
                    }
                    // An IToken is always set aside as station-irrelevant, whatever it contains.
                    if (slidaToken is IToken)
                    {
                        StationIrrelevantTokenEntries.Add(new TokenEntry(slidaToken, binaryToken, true));
                        continue;
                    }
                    // XToken is excluded here, so if it implements IStationRelevantToken it falls
                    // through and is returned regardless of its station name.
                    if (slidaToken is IStationRelevantToken && !(slidaToken is XToken))
                    {
                        if (IsMailSlotEntryMyOwn((slidaToken as IStationRelevantToken).StationName))
                            tokenEntries.Add(new TokenEntry(slidaToken, binaryToken, true));
                        else
                            StationIrrelevantTokenEntries.Add(new TokenEntry(slidaToken, binaryToken, true));
                        continue;
                    }
                    // All cases filtered, so token must be valid
                    tokenEntries.Add(new TokenEntry(slidaToken, binaryToken, true));
                }
                catch (SlidaInvalidDataException ex)
                {
                    // The stored entry keeps the raw bytes and the exception message inside an
                    // UnknownToken, with the valid flag false.
                    UnprocessableTokens.Add(new TokenEntry(new UnknownToken(binaryToken, ex.Message), binaryToken, false));
                }

            return tokenEntries;
        }

        /// <summary>
        /// Returns true when the name equals this station's name ignoring case, or when it contains
        /// a backslash and parses as a Uri whose host matches, e.g. \\PC1\mailslot\x against
        /// station PC1. Blank names return false.
        /// </summary>
        private bool IsMailSlotEntryMyOwn(string stationName)
        {
            if (string.IsNullOrWhiteSpace(stationName))
                return false;
            if (string.Equals(stationName, _stationName, StringComparison.InvariantCultureIgnoreCase))
                return true;
            try
            {
                if (stationName.Contains(@"\"))
                {
                    var uri = new Uri(stationName);
                    if (string.Equals(uri.Host, _stationName, StringComparison.InvariantCultureIgnoreCase))
                        return true;
                }
            }
            catch (Exception ex)
            {
                // A name that Uri cannot parse is logged and treated as another station's name,
                // not rethrown.
                ParsingErrors.Add("Receiving station is in wrong format: " + stationName + ", message is: " +
                                  ex.Message);
            }
            return false;
        }
    }
}
