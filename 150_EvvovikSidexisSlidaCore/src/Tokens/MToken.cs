/*
 * Holds the fields of a token of type "M" and makes them readable and writable by name through a
 * static table of mapper entries. The constructor passes the type and an empty int list to the
 * base class, then hands over that table through InitializeBaseClass. Each entry casts the token
 * to MToken to reach one property, including IdData and address values. Every field is a string,
 * and only PersonInCharge changes its value when it is set.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Extensions;
using System.Linq.Expressions;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public partial class MToken : SlidaTokenBase, IMToken
    {
        /// <summary>
        /// ImageType, DateOfImage, TimeOfImage, ImageFileName and ImageNumber store exactly what
        /// they are given, with no checks, so null and empty strings pass through unchanged.
        /// </summary>
        public string ImageType
        {
            get
            {
                return imageType;
            }
            set
            {
                imageType = value;
            }
        }
        public string DateOfImage
        {
            get
            {
                return dateOfImage;
            }
            set
            {
                dateOfImage = value;
            }
        }
        public string TimeOfImage
        {
            get
            {
                return timeOfImage;
            }
            set
            {
                timeOfImage = value;
            }
        }
        /// <summary>
        /// The stored value can differ from the assigned one. Mapper writes to this property go
        /// through the same filtering as direct writes.
        /// </summary>
        public string PersonInCharge
        {
            get
            {
                return _personInCharge;
            }
            set
            {
                // The null-conditional operator keeps null as null, so FilterInvalidChars only
                // runs on non-null input.
                _personInCharge = value?.FilterInvalidChars();
            }
        }
        public string ImageFileName
        {
            get
            {
                return imageFileName;
            }
            set
            {
                imageFileName = value;
            }
        }
        public string ImageNumber
        {
            get
            {
                return imageNumber;
            }
            set
            {
                imageNumber = value;
            }
        }
        /// <summary>
        /// Each read of MTokenType builds a new TokenType instance with the code "M".
        /// </summary>
        public static Contracts.TokenCommon.TokenType MTokenType => new Contracts.TokenCommon.TokenType("M");

        /// <summary>
        /// The static map is already populated when this constructor runs, because static field
        /// initializers complete before the first instance is constructed. All instances share that
        /// one list.
        /// </summary>
        public MToken() : base(MTokenType, new List<int>())
        {
            InitializeBaseClass(_mTokenPropertyMap);
        }

        /// <summary>
        /// Each entry has three delegates: one yields the property name, one sets a value and one
        /// gets it. The name comes from the lambda passed to SlidaExpression.GetName, not from a
        /// written string. Every delegate casts its argument to MToken, so passing another token
        /// type throws InvalidCastException. Adding a property to this token means adding an entry
        /// here. Without an entry, code that works through the map cannot reach the property.
        /// </summary>
        private readonly static List<TokenMapperEntry> _mTokenPropertyMap = new List<TokenMapperEntry>
        {
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).IdData.LastName),
                setPropertyValue: (t, v) => ((MToken)t).IdData.LastName = v,
                getPropertyValue: t => ((MToken)t).IdData.LastName
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).IdData.FirstName),
                setPropertyValue: (t, v) => ((MToken)t).IdData.FirstName = v,
                getPropertyValue: t => ((MToken)t).IdData.FirstName
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).IdData.DateOfBirth),
                setPropertyValue: (t, v) => ((MToken)t).IdData.DateOfBirth = v,
                getPropertyValue: t => ((MToken)t).IdData.DateOfBirth
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).IdData.ExternalCardId),
                setPropertyValue: (t, v) => ((MToken)t).IdData.ExternalCardId = v,
                getPropertyValue: t => ((MToken)t).IdData.ExternalCardId
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).ImageType),
                setPropertyValue: (t, v) => ((MToken)t).ImageType = v,
                getPropertyValue: t => ((MToken)t).ImageType
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).DateOfImage),
                setPropertyValue: (t, v) => ((MToken)t).DateOfImage = v,
                getPropertyValue: t => ((MToken)t).DateOfImage
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).TimeOfImage),
                setPropertyValue: (t, v) => ((MToken)t).TimeOfImage = v,
                getPropertyValue: t => ((MToken)t).TimeOfImage
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).PersonInCharge),
                setPropertyValue: (t, v) => ((MToken)t).PersonInCharge = v,
                getPropertyValue: t => ((MToken)t).PersonInCharge
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).ImageFileName),
                setPropertyValue: (t, v) => ((MToken)t).ImageFileName = v,
                getPropertyValue: t => ((MToken)t).ImageFileName
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).AddressOfSender),
                setPropertyValue: (t, v) => ((MToken)t).AddressOfSender = v,
                getPropertyValue: t => ((MToken)t).AddressOfSender
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).AddressOfReceiver),
                setPropertyValue: (t, v) => ((MToken)t).AddressOfReceiver = v,
                getPropertyValue: t => ((MToken)t).AddressOfReceiver
            ),
            new TokenMapperEntry(
                getPropertyName: t => SlidaExpression.GetName(() => ((MToken)t).ImageNumber),
                setPropertyValue: (t, v) => ((MToken)t).ImageNumber = v,
                getPropertyValue: t => ((MToken)t).ImageNumber
            )
        };

        /// <summary>
        /// These are the backing fields for the properties above. Only _personInCharge is written
        /// through a transforming setter.
        /// </summary>
        private string _personInCharge;
        private string imageType;
        private string dateOfImage;
        private string timeOfImage;
        private string imageFileName;
        private string imageNumber;
    }
}
