/*
 * Builds, once per type, a static table that pairs each textual field of an X-ray book token with
 * three delegates: one yielding the field's name through SlidaExpression.GetName, one assigning a
 * string to it, and one reading it back. Sixteen entries reach their fields through the IToken
 * interface, four of them nested under IdData. The seventeenth casts to XrayBookIToken to reach
 * DoseAreaProduct, the one property this part of the class declares. Every delegate takes a
 * SlidaTokenBase and casts it on each call, so one table serves all instances while each call acts
 * only on the token passed in.
 */
using System.Collections.Generic;

using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public partial class XrayBookIToken : IToken, IXrayBookToken, ISlidaToken
    {
        /// <summary>
        /// Shared by all instances and filled by the static constructor. Entries keep the order
        /// written there, so enumerating the list visits the last name first and the dose area
        /// product last. Values pass through as plain strings in both directions: the setters store
        /// v unparsed, so a date, time, voltage or current stays in whatever text form it arrived.
        /// </summary>
        private static readonly List<TokenMapperEntry> _iTokenPropertyMap;

        /// <summary>
        /// The runtime runs this once, before the first instance is created or any static member is
        /// used, so the table is complete before any token can be mapped through it.
        /// </summary>
        static XrayBookIToken()
        {
            // The delegates capture no state and cast t only when invoked. Passing a
            // SlidaTokenBase that does not implement IToken therefore throws InvalidCastException
            // at that call, not while the table is built. The four IdData entries dereference
            // IdData first, so a token whose IdData is null throws NullReferenceException on both
            // get and set. For example, invoking the FirstName setter with a token and "X" assigns
            // "X" to that token's IdData.FirstName, and the matching getter then returns "X".
            _iTokenPropertyMap = new List<TokenMapperEntry>()
            {
                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).IdData.LastName)
                ,
                    (SlidaTokenBase t, string v) =>
                        ((IToken)t).IdData.LastName = v
                ,
                    (SlidaTokenBase t) =>
                        ((IToken)t).IdData.LastName
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).IdData.FirstName)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).IdData.FirstName = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).IdData.FirstName
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).IdData.DateOfBirth)
                ,
                    (SlidaTokenBase t, string v) =>
                        ((IToken)t).IdData.DateOfBirth = v
                ,
                    (SlidaTokenBase t) =>
                        ((IToken)t).IdData.DateOfBirth
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).IdData.ExternalCardId)
                ,
                    (SlidaTokenBase t, string v) =>
                        ((IToken)t).IdData.ExternalCardId = v
                ,
                    (SlidaTokenBase t) =>
                        ((IToken)t).IdData.ExternalCardId
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).ImageNumber)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).ImageNumber = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).ImageNumber
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).ImageType)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).ImageType = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).ImageType
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).DateOfImage)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).DateOfImage = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).DateOfImage
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).TimeOfImage)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).TimeOfImage = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).TimeOfImage
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).PersonInCharge)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).PersonInCharge = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).PersonInCharge
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).Reason)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).Reason = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).Reason
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).Diagnosis)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).Diagnosis = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).Diagnosis
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).RadiationDuration)
                ,
                    (SlidaTokenBase t, string v) =>
                        ((IToken)t).RadiationDuration = v
                ,
                    (SlidaTokenBase t) =>
                        ((IToken)t).RadiationDuration
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).TubeVoltage)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).TubeVoltage = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).TubeVoltage
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).TubeCurrent)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).TubeCurrent = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).TubeCurrent
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).AddressOfSender)
                ,
                    (SlidaTokenBase t, string v) => ((IToken)t).AddressOfSender = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).AddressOfSender
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((IToken)t).AddressOfReceiver)
                ,
                    (SlidaTokenBase t, string v) =>
                        ((IToken)t).AddressOfReceiver = v
                ,
                    (SlidaTokenBase t) => ((IToken)t).AddressOfReceiver
                ),

                new TokenMapperEntry(
                    (SlidaTokenBase t) =>
                        SlidaExpression.GetName(() => ((XrayBookIToken)t).DoseAreaProduct)
                ,
                    (SlidaTokenBase t, string v) => ((XrayBookIToken)t).DoseAreaProduct = v
                ,
                    (SlidaTokenBase t) => ((XrayBookIToken)t).DoseAreaProduct
                )
            };
        }

        #region IXrayBookToken properties

        /// <summary>
        /// Plain text auto-property, null until assigned. The final mapper entry reaches it through
        /// a cast to the concrete XrayBookIToken rather than IToken, so that entry works only on
        /// instances of this class or of types derived from it.
        /// </summary>
        public string DoseAreaProduct { get; set; }

        #endregion
    }
}
