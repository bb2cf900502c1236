/*
 * Describes a command token by giving it a static table of string fields. Each table entry holds
 * three delegates: one yields a field's name from a lambda over that field through GetName, one
 * writes a string into it, and one reads it back. Code that holds the table can then move values
 * by name rather than by hard-coded property access. Four entries reach through IdData and the
 * rest use the token's own properties.
 */
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;


namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    /// <summary>
    /// Token for commands by the server due to some external request or planned steering of the usecase
    /// CommandType = A
    /// </summary>
    public partial class AToken : StationRelevantExpiringToken, Contracts.Tokens.IAToken
    {
        /// <summary>
        /// Each delegate casts its argument to AToken, so handing an entry any other token type
        /// throws InvalidCastException. The four IdData entries also throw NullReferenceException
        /// if IdData is null. The name delegate builds its lambda over a real instance, so a rename
        /// of a property changes the name it yields.
        /// </summary>
        private static readonly List<TokenMapperEntry> _aTokenPropertyMap = new List<TokenMapperEntry>
        {
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).IdData.LastName)).GetName(),
                (t, v) => { ((AToken)t).IdData.LastName = v; },
                t => ((AToken)t).IdData.LastName),
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).IdData.FirstName)).GetName(),
                (t, v) => { ((AToken)t).IdData.FirstName = v; },
                t => ((AToken)t).IdData.FirstName),
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).IdData.DateOfBirth)).GetName(),
                (t, v) => { ((AToken)t).IdData.DateOfBirth = v; },
                t => ((AToken)t).IdData.DateOfBirth),
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).IdData.ExternalCardId)).GetName(),
                (t, v) => { ((AToken)t).IdData.ExternalCardId = v; },
                t => ((AToken)t).IdData.ExternalCardId),
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).StationName)).GetName(),
                (t, v) => { ((AToken)t).StationName = v; },
                t => ((AToken)t).StationName),
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).DateOfCall)).GetName(),
                (t, v) => { ((AToken)t).DateOfCall = v; },
                t => ((AToken)t).DateOfCall),
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).TimeOfCall)).GetName(),
                (t, v) => { ((AToken)t).TimeOfCall = v; },
                t => ((AToken)t).TimeOfCall),
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).AddressOfSender)).GetName(),
                (t, v) => { ((AToken)t).AddressOfSender = v; },
                t => ((AToken)t).AddressOfSender),
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).AddressOfReceiver)).GetName(),
                (t, v) => { ((AToken)t).AddressOfReceiver = v; },
                t => ((AToken)t).AddressOfReceiver),
            new TokenMapperEntry(
                t => ((Expression<Func<string>>)(() => ((AToken)t).ImageNumber)).GetName(),
                (t, v) => { ((AToken)t).ImageNumber = v; },
                t => ((AToken)t).ImageNumber)
        };

        /// <summary>
        /// A new TokenType is built on every read rather than one instance being cached.
        /// </summary>
        public static TokenType ATokenType => new TokenType("A");

        /// <summary>
        /// Plain auto-property, null until set; the last entry of the map reads and writes it.
        /// </summary>
        public string ImageNumber { get; set; }
    }
}
