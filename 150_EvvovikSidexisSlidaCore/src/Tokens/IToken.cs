/*
 * Holds one "I" token's imaging record as plain string properties. Three free-text values (person
 * in charge, reason, diagnosis) go through FilterInvalidChars when set, and the rest are stored
 * exactly as given. A static list of TokenMapperEntry items links each property name to a setter
 * and getter that cast the token to IToken. The name comes from SlidaExpression.GetName on a
 * property lambda. The list also covers the IdData name, birth date and card id, plus the sender
 * and receiver addresses. Writes through the map use the property setters, so mapped free-text
 * values are filtered as well.
 */
using System.Linq.Expressions;
using System.Collections.Generic;

using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    /// <inheritdoc cref="IIToken"/>
    /// <remarks>
    /// Protocol: I_Token
    /// </remarks>
    public partial class IToken : SlidaTokenBase, IIToken
    {
        #region Data Members

        /// <summary>
        /// Holds the person-in-charge text after the property setter has filtered it, so it can
        /// differ from the value that was assigned.
        /// </summary>
        private string _personInCharge;
        /// <summary>
        /// Filtered reason text; it stays null if null was assigned.
        /// </summary>
        private string _reason;
        /// <summary>
        /// Filtered diagnosis text; it stays null if null was assigned.
        /// </summary>
        private string _diagnosis;
        /// <summary>
        /// This and the fields below hold raw strings; no field here parses or range-checks its
        /// value.
        /// </summary>
        private string _imageNumber;
        private string _imageType;
        /// <summary>
        /// The date is kept as text, so its format is not checked in this class.
        /// </summary>
        private string _dateOfImage;
        private string _timeOfImage;
        /// <summary>
        /// The duration, voltage and current are strings without units or numeric validation, so
        /// "abc" is stored as readily as "70".
        /// </summary>
        private string _radiationDuration;
        private string _tubeVoltage;
        private string _tubeCurrent;

        /// <inheritdoc />
        public string ImageNumber
        {
            get => this._imageNumber;
            // Stored unchanged, unlike the three free-text properties that filter on set.
            set => this._imageNumber = value;
        }

        /// <inheritdoc />
        public string ImageType
        {
            get => this._imageType;
            set => this._imageType = value;
        }

        /// <inheritdoc />
        public string DateOfImage
        {
            get => this._dateOfImage;
            // Whatever date text is given is kept, including empty or malformed strings.
            set => this._dateOfImage = value;
        }

        /// <inheritdoc />
        public string TimeOfImage
        {
            get => this._timeOfImage;
            // The time text is kept unchanged and is not combined with DateOfImage anywhere in
            // this class.
            set => this._timeOfImage = value;
        }

        /// <inheritdoc />
        public string PersonInCharge
        {
            get => this._personInCharge;
            // The null-conditional call means a null assignment stores null without filtering. A
            // non-null value is replaced by its filtered form, so reading back after setting may
            // not return the original string.
            set => this._personInCharge = value?.FilterInvalidChars();
        }

        /// <inheritdoc />
        public string Reason
        {
            get => this._reason;
            // Same rule as PersonInCharge: null passes through, and any other value is filtered
            // before it is stored.
            set => this._reason = value?.FilterInvalidChars();
        }

        /// <inheritdoc />
        public string Diagnosis
        {
            get => this._diagnosis;
            // Same rule as PersonInCharge: null passes through, and any other value is filtered
            // before it is stored.
            set => this._diagnosis = value?.FilterInvalidChars();
        }

        /// <inheritdoc />
        public string RadiationDuration
        {
            get => this._radiationDuration;
            // Stored as given; callers that need a number must parse it themselves.
            set => this._radiationDuration = value;
        }

        /// <inheritdoc />
        public string TubeVoltage
        {
            get => this._tubeVoltage;
            // Stored as given with no unit or range check.
            set => this._tubeVoltage = value;
        }

        /// <inheritdoc />
        public string TubeCurrent
        {
            get => this._tubeCurrent;
            // Stored as given with no unit or range check.
            set => this._tubeCurrent = value;
        }

        #endregion

        #region Class Interface

        /// <summary>
        /// Gets the token type of the I token.
        /// </summary>
        public static TokenType ITokenType
        {
            // Each read builds a new TokenType from "I" instead of returning a shared instance, so
            // whether two reads compare equal depends on how TokenType compares.
            get { return new TokenType("I"); }
        }

        /// <summary>
        /// The mapping between normalized token property names (C# names) and
        /// the linked attribute in the token object.
        /// </summary>
        private static readonly List<TokenMapperEntry> _iTokenPropertyMap = new List<TokenMapperEntry>
        {
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).IdData.LastName),
                (t, v) => { ((IToken)t).IdData.LastName = v; },
                t => ((IToken)t).IdData.LastName
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).IdData.FirstName),
                (t, v) => { ((IToken)t).IdData.FirstName = v; },
                t => ((IToken)t).IdData.FirstName
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).IdData.DateOfBirth),
                (t, v) => { ((IToken)t).IdData.DateOfBirth = v; },
                t => ((IToken)t).IdData.DateOfBirth
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).IdData.ExternalCardId),
                (t, v) => { ((IToken)t).IdData.ExternalCardId = v; },
                t => ((IToken)t).IdData.ExternalCardId
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).ImageNumber),
                (t, v) => { ((IToken)t).ImageNumber = v; },
                t => ((IToken)t).ImageNumber
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).ImageType),
                (t, v) => { ((IToken)t).ImageType = v; },
                t => ((IToken)t).ImageType
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).DateOfImage),
                (t, v) => { ((IToken)t).DateOfImage = v; },
                t => ((IToken)t).DateOfImage
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).TimeOfImage),
                (t, v) => { ((IToken)t).TimeOfImage = v; },
                t => ((IToken)t).TimeOfImage
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).PersonInCharge),
                (t, v) => { ((IToken)t).PersonInCharge = v; },
                t => ((IToken)t).PersonInCharge
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).Reason),
                (t, v) => { ((IToken)t).Reason = v; },
                t => ((IToken)t).Reason
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).Diagnosis),
                (t, v) => { ((IToken)t).Diagnosis = v; },
                t => ((IToken)t).Diagnosis
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).RadiationDuration),
                (t, v) => { ((IToken)t).RadiationDuration = v; },
                t => ((IToken)t).RadiationDuration
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).TubeVoltage),
                (t, v) => { ((IToken)t).TubeVoltage = v; },
                t => ((IToken)t).TubeVoltage
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).TubeCurrent),
                (t, v) => { ((IToken)t).TubeCurrent = v; },
                t => ((IToken)t).TubeCurrent
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).AddressOfSender),
                (t, v) => { ((IToken)t).AddressOfSender = v; },
                t => ((IToken)t).AddressOfSender
            ),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((IToken)t).AddressOfReceiver),
                (t, v) => { ((IToken)t).AddressOfReceiver = v; },
                t => ((IToken)t).AddressOfReceiver
            )
        };
        #endregion
    }
}
