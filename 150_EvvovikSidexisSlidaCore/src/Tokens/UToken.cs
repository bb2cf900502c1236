/*
 * UToken carries two sets of patient identity data: the old values, read through IdData, and the
 * new values, held in its own properties. Setters for the name, dentist and card id fields
 * normalize text as it is stored. A static property map pairs each field with a name, a setter and
 * a getter, so generic token code can read and write the fields by name. ToString renders old and
 * new values side by side.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public partial class UToken : SlidaTokenBase, IUToken
    {
        /// <summary>
        /// Backing fields hold the already normalized values, so the getters return them directly.
        /// </summary>
        private string _externalCardId;
        private string _lastName;
        private string _firstName;
        private string _permanentDentist;
        private string _dateOfBirth;
        private string _sex;

        public string LastName
        {
            get => _lastName;
            // A null stays null without filtering; any other value is stored only after passing
            // through FilterInvalidChars, so reading it back can differ from what was assigned.
            set => _lastName = value == null ? null : value.FilterInvalidChars();
        }

        public string FirstName
        {
            get => _firstName;
            set => _firstName = value == null ? null : value.FilterInvalidChars();
        }

        public string DateOfBirth
        {
            get => _dateOfBirth;
            // Stored exactly as given, with no trimming, filtering or date parsing.
            set => _dateOfBirth = value;
        }

        public string ExternalCardId
        {
            get => _externalCardId;
            // TrimEnd removes only trailing whitespace, so "A12  " is stored as "A12", while
            // leading spaces in " A12" remain.
            set => _externalCardId = value == null ? null : value.TrimEnd();
        }

        public string Sex
        {
            get => _sex;
            // Stored unchanged, like DateOfBirth.
            set => _sex = value;
        }

        public string PermanentDentist
        {
            get => _permanentDentist;
            set => _permanentDentist = value == null ? null : value.FilterInvalidChars();
        }

        /// <summary>
        /// Each access builds a new TokenType instance for the "U" code.
        /// </summary>
        public static Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.TokenType UTokenType => new Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.TokenType("U");

        /// <summary>
        /// The first four entries reach into IdData for the old identity, and the rest use this
        /// token's own properties. Each setter runs through the normal property setter, so the
        /// normalization above still applies. The casts mean every entry must be given a UToken,
        /// because any other object throws InvalidCastException.
        /// </summary>
        private static readonly List<TokenMapperEntry> _uTokenPropertyMap = new List<TokenMapperEntry>()
        {
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).IdData.LastName),
                (t, v) => ((UToken)t).IdData.LastName = v, t => ((UToken)t).IdData.LastName),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).IdData.FirstName),
                (t, v) => ((UToken)t).IdData.FirstName = v, t => ((UToken)t).IdData.FirstName),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).IdData.DateOfBirth),
                (t, v) => ((UToken)t).IdData.DateOfBirth = v, t => ((UToken)t).IdData.DateOfBirth),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).IdData.ExternalCardId),
                (t, v) => ((UToken)t).IdData.ExternalCardId = v, t => ((UToken)t).IdData.ExternalCardId),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).LastName),
                (t, v) => ((UToken)t).LastName = v, t => ((UToken)t).LastName),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).FirstName),
                (t, v) => ((UToken)t).FirstName = v, t => ((UToken)t).FirstName),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).DateOfBirth),
                (t, v) => ((UToken)t).DateOfBirth = v, t => ((UToken)t).DateOfBirth),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).ExternalCardId),
                (t, v) => ((UToken)t).ExternalCardId = v, t => ((UToken)t).ExternalCardId),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).Sex),
                (t, v) => ((UToken)t).Sex = v, t => ((UToken)t).Sex),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).PermanentDentist),
                (t, v) => ((UToken)t).PermanentDentist = v, t => ((UToken)t).PermanentDentist),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).AddressOfSender),
                (t, v) => ((UToken)t).AddressOfSender = v, t => ((UToken)t).AddressOfSender),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((UToken)t).AddressOfReceiver),
                (t, v) => ((UToken)t).AddressOfReceiver = v, t => ((UToken)t).AddressOfReceiver)
        };

        public override string ToString()
        {
            // Null fields appear as empty text, since string concatenation treats null as empty.
            // The external card ids are not wrapped in double brackets like the other values.
            return "U-Token old patient lastname: [[ " + IdData.LastName + " ]]; old patient firstname: [[ " + IdData.FirstName + " ]]; old patient birthdate: [[ " + IdData.DateOfBirth + " ]]; old patient external card id: " + IdData.ExternalCardId + "; new patient lastname: [[ " + LastName + " ]]; new patient firstname: [[ " + FirstName + " ]]; new patient birthdate: [[ " + DateOfBirth + " ]]; new patient external card id: " + ExternalCardId;
        }
    }
}
