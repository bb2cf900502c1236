/*
 * Defines a token of type "X" that carries an order number, identity data, sex, pregnancy
 * statement, image type, reason, station name, call date and time, and sender and receiver
 * addresses. A static table holds a name, a setter and a getter for each mapped field. The
 * constructor hands that table to the base class, which can then read and write these fields by
 * name. Only the Reason setter changes what it stores; every other setter shown stores its value
 * as given.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public partial class XToken : StationRelevantExpiringToken, IXToken
    {
        /// <summary>
        /// One static table serves every instance; each entry's lambdas take the token as a
        /// parameter instead of capturing an instance. There are fourteen entries, and IsAutoAccept
        /// is not among them, so it cannot be reached through the table.
        /// </summary>
        private static readonly List<TokenMapperEntry> _xTokenPropertyMap = new List<TokenMapperEntry>
        {
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).OrderNumber),
                (t, v) => ((XToken) t).OrderNumber = v,
                t => ((XToken) t).OrderNumber),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).IdData.LastName),
                (t, v) => ((XToken) t).IdData.LastName = v,
                t => ((XToken) t).IdData.LastName),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).IdData.FirstName),
                (t, v) => ((XToken) t).IdData.FirstName = v,
                t => ((XToken) t).IdData.FirstName),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).IdData.DateOfBirth),
                (t, v) => ((XToken) t).IdData.DateOfBirth = v,
                t => ((XToken) t).IdData.DateOfBirth),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).IdData.ExternalCardId),
                (t, v) => ((XToken) t).IdData.ExternalCardId = v,
                t => ((XToken) t).IdData.ExternalCardId),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).Sex),
                (t, v) => ((XToken) t).Sex = v,
                t => ((XToken) t).Sex),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).PregnancyStatement),
                (t, v) => ((XToken) t).PregnancyStatement = v,
                t => ((XToken) t).PregnancyStatement),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).ImageType),
                (t, v) => ((XToken) t).ImageType = v,
                t => ((XToken) t).ImageType),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).Reason),
                (t, v) => ((XToken) t).Reason = v,
                t => ((XToken) t).Reason),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).StationName),
                (t, v) => ((XToken) t).StationName = v,
                t => ((XToken) t).StationName),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).DateOfCall),
                (t, v) => ((XToken) t).DateOfCall = v,
                t => ((XToken) t).DateOfCall),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).TimeOfCall),
                (t, v) => ((XToken) t).TimeOfCall = v,
                t => ((XToken) t).TimeOfCall),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).AddressOfSender),
                (t, v) => ((XToken) t).AddressOfSender = v,
                t => ((XToken) t).AddressOfSender),
            new TokenMapperEntry(
                t => SlidaExpression.GetName(() => ((XToken) t).AddressOfReceiver),
                (t, v) => ((XToken) t).AddressOfReceiver = v,
                t => ((XToken) t).AddressOfReceiver)
        };

        public XToken() : base(XTokenType)
        {
            // The table is registered here, in the constructor, so every XToken has its field map
            // before any caller can use it.
            InitializeBaseClass(_xTokenPropertyMap);
        }

        private string _reason;
        private bool _isAutoAccept;
        private string _sex;
        private string _pregnancyStatement;
        private string _imageType;
        private string _orderNumber;

        /// <summary>
        /// Since IsAutoAccept has no table entry, it can only be read and written through this
        /// property.
        /// </summary>
        public bool IsAutoAccept
        {
            get => _isAutoAccept;
            set
            {
                _isAutoAccept = value;
            }
        }

        public string Sex
        {
            get => _sex;
            set
            {
                _sex = value;
            }
        }

        public string PregnancyStatement
        {
            get => _pregnancyStatement;
            set
            {
                _pregnancyStatement = value;
            }
        }

        public string ImageType
        {
            get => _imageType;
            set
            {
                _imageType = value;
            }
        }

        public string Reason
        {
            get => _reason;
            set
            {
                // A null value stays null. Any other value passes through FilterInvalidChars
                // first, so reading Reason back can return a different string from the one
                // assigned.
                _reason = value?.FilterInvalidChars();
            }
        }

        public string OrderNumber
        {
            get => _orderNumber;
            set
            {
                _orderNumber = value;
            }
        }

        /// <summary>
        /// Each read of this property builds a new TokenType from "X", and the constructor passes
        /// that value to the base class.
        /// </summary>
        public static TokenType XTokenType => new TokenType("X");
    }
}
