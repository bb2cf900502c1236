/*
 * Holds the order, image, exposure and patient-identity fields of a "T" token as strings. A static
 * table pairs each field with a name, a setter and a getter, so the fields can be read and written
 * through delegates instead of fixed property calls. Three free-text fields are filtered when
 * assigned, and the rest are stored as given. ToString reports only the patient identity held in
 * IdData.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public partial class TToken : SlidaTokenBase, ITToken
    {
        /// <summary>
        /// Each entry holds three delegates: one that yields the field's name through
        /// SlidaExpression.GetName, a setter, and a getter. All three receive the token as the base
        /// type and cast it to TToken where a TToken member is needed. The identity fields go
        /// through IdData without a cast because that member is reachable from the base type. The
        /// list is static and shared by all instances, and each delegate uses only its parameter t.
        /// A new property that should be reachable this way needs its own entry here.
        /// </summary>
        private static readonly List<TokenMapperEntry> _tTokenPropertyMap = new List<TokenMapperEntry>()
        {
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).OrderNumber),             (t, v) => ((TToken)t).OrderNumber = v,                   t => ((TToken)t).OrderNumber),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).IdData.LastName),         (t, v) => t.IdData.LastName = v,                         t => t.IdData.LastName),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).IdData.FirstName),        (t, v) => t.IdData.FirstName = v,                        t => t.IdData.FirstName),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).IdData.DateOfBirth),      (t, v) => t.IdData.DateOfBirth = v,                      t => t.IdData.DateOfBirth),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).IdData.ExternalCardId),   (t, v) => t.IdData.ExternalCardId = v,                   t => t.IdData.ExternalCardId),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).ImageNumber),             (t, v) => ((TToken)t).ImageNumber = v,                   t => ((TToken)t).ImageNumber),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).Sex),                     (t, v) => ((TToken)t).Sex = v,                           t => ((TToken)t).Sex),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).PregnancyStatement),      (t, v) => ((TToken)t).PregnancyStatement = v,            t => ((TToken)t).PregnancyStatement),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).ImageType),               (t, v) => ((TToken)t).ImageType = v,                     t => ((TToken)t).ImageType),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).DateOfImage),             (t, v) => ((TToken)t).DateOfImage = v,                   t => ((TToken)t).DateOfImage),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).TimeOfImage),             (t, v) => ((TToken)t).TimeOfImage = v,                   t => ((TToken)t).TimeOfImage),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).PersonInCharge),          (t, v) => ((TToken)t).PersonInCharge = v,                t => ((TToken)t).PersonInCharge),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).Reason),                  (t, v) => ((TToken)t).Reason = v,                        t => ((TToken)t).Reason),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).Diagnosis),               (t, v) => ((TToken)t).Diagnosis = v,                     t => ((TToken)t).Diagnosis),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).RadiationDuration),       (t, v) => ((TToken)t).RadiationDuration = v,             t => ((TToken)t).RadiationDuration),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).TubeVoltage),             (t, v) => ((TToken)t).TubeVoltage = v,                   t => ((TToken)t).TubeVoltage),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).TubeCurrent),             (t, v) => ((TToken)t).TubeCurrent = v,                   t => ((TToken)t).TubeCurrent),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).AddressOfSender),         (t, v) => ((TToken)t).AddressOfSender = v,               t => ((TToken)t).AddressOfSender),
            new TokenMapperEntry(t => SlidaExpression.GetName(() => ((TToken)t).AddressOfReceiver),       (t, v) => ((TToken)t).AddressOfReceiver = v,             t => ((TToken)t).AddressOfReceiver),
        };

        /// <summary>
        /// These are the backing fields for the three filtered properties below, and they hold the
        /// text after filtering.
        /// </summary>
        private string _personInCharge;
        private string _reason;
        private string _diagnosis;

        /// <summary>
        /// This and the other auto-properties store the assigned string exactly as given, with no
        /// filtering, trimming or format check.
        /// </summary>
        public string OrderNumber
        {
            get;
            set;
        }

        public string ImageNumber
        {
            get;
            set;
        }

        public string Sex
        {
            get;
            set;
        }

        public string PregnancyStatement
        {
            get;
            set;
        }

        public string ImageType
        {
            get;
            set;
        }

        public string DateOfImage
        {
            get;
            set;
        }

        public string TimeOfImage
        {
            get;
            set;
        }

        public string PersonInCharge
        {
            get => _personInCharge;
            // The null-conditional call stores null as null, and every other value passes through
            // FilterInvalidChars first. As a result, the getter returns the filtered text rather
            // than the raw input.
            set => _personInCharge = value?.FilterInvalidChars();
        }

        public string Reason
        {
            get => _reason;
            // This uses the same filtering and null handling as PersonInCharge.
            set => _reason = value?.FilterInvalidChars();
        }

        public string Diagnosis
        {
            get => _diagnosis;
            // This uses the same filtering and null handling as PersonInCharge.
            set => _diagnosis = value?.FilterInvalidChars();
        }

        /// <summary>
        /// The exposure values are kept as text, and nothing here parses them as numbers or checks
        /// their units.
        /// </summary>
        public string RadiationDuration
        {
            get;
            set;
        }

        public string TubeVoltage
        {
            get;
            set;
        }

        public string TubeCurrent
        {
            get;
            set;
        }

        public static TokenType TTokenType
        {
            // Each read builds a new TokenType with the identifier "T", so two reads return
            // distinct objects.
            get { return new TokenType("T"); }
        }

        public override string ToString()
        {
            // Null name fields become empty text in the concatenation. The card id, unlike the
            // other three values, is not wrapped in brackets. The order and image fields are not
            // included.
            return "T-Token new patient lastname: [[ " + IdData.LastName + " ]]; new patient firstname: [[ " + IdData.FirstName + " ]]; new patient birthdate: [[ " + IdData.DateOfBirth + " ]]; new patient external card id: " + IdData.ExternalCardId;
        }
    }
}
