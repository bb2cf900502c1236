/*
 * Declares an X-ray book token that adds a dose area product string to the shared token fields and
 * builds a static table of mapper entries. Each entry bundles three lambdas for one property: one
 * that yields its name through Extensions.SlidaExpression.GetName, one that writes a value onto a
 * token and one that reads it back. The entries are plain data built once for the type, so code
 * walking the table can treat every property alike and rely on the list order.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using System.Collections.Generic;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public partial class XrayBookTToken : TToken, IXrayBookToken
    {
        /// <summary>
        /// Built once by the static constructor and shared by all instances of this type. Holds
        /// twenty entries, one per mapped property, kept in the order they are added.
        /// </summary>
        private static readonly List<TokenMapperEntry> _tTokenPropertyMap;

        /// <summary>
        /// Backing store for DoseAreaProduct; starts as null until a caller or the mapper entry
        /// sets it.
        /// </summary>
        private string _doseAreaProduct;

        /// <summary>
        /// Runs once, before the first use of this type, so the table is complete before any
        /// instance or static member can reach it.
        /// </summary>
        static XrayBookTToken()
        {
            // The accessor lambdas cast their token argument, so the token passed in must be a
            // TToken, and an XrayBookTToken for the last entry, or the cast throws
            // InvalidCastException. The IdData entries dereference IdData, so it must be non-null
            // before they read or write. The AddressOfSender and AddressOfReceiver entries take
            // their name through a SlidaTokenBase cast but read and write through a TToken cast.
            // Adding a property means adding one entry with all three lambdas pointing at the same
            // member; where it goes in the list sets its position for any code that walks the
            // table in order.
            _tTokenPropertyMap = new List<TokenMapperEntry>
            {
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).OrderNumber),
                                      ((t,v) => ((TToken)t).OrderNumber = v),
                                      ((t) => ((TToken)t).OrderNumber) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).IdData.LastName),
                                      ((t,v) => ((TToken)t).IdData.LastName = v ),
                                      ((t) => ((TToken)t).IdData.LastName) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).IdData.FirstName),
                                      ((t,v) => ((TToken)t).IdData.FirstName = v ),
                                      ((t) => ((TToken)t).IdData.FirstName) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).IdData.DateOfBirth),
                                      ((t,v) => ((TToken)t).IdData.DateOfBirth = v ),
                                      ((t) => ((TToken)t).IdData.DateOfBirth) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).IdData.ExternalCardId),
                                      ((t,v) => ((TToken)t).IdData.ExternalCardId = v ),
                                      ((t) => ((TToken)t).IdData.ExternalCardId) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).ImageNumber),
                                      ((t,v) => ((TToken)t).ImageNumber = v ),
                                      ((t) => ((TToken)t).ImageNumber) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).Sex),
                                      ((t,v) => ((TToken)t).Sex = v ),
                                      ((t) => ((TToken)t).Sex) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).PregnancyStatement),
                                      ((t,v) => ((TToken)t).PregnancyStatement = v ),
                                      ((t) => ((TToken)t).PregnancyStatement) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).ImageType),
                                      ((t,v) => ((TToken)t).ImageType = v ),
                                      ((t) => ((TToken)t).ImageType) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).DateOfImage),
                                      ((t,v) => ((TToken)t).DateOfImage = v ),
                                      ((t) => ((TToken)t).DateOfImage) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).TimeOfImage),
                                      ((t,v) => ((TToken)t).TimeOfImage = v ),
                                      ((t) => ((TToken)t).TimeOfImage) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).PersonInCharge),
                                      ((t,v) => ((TToken)t).PersonInCharge = v ),
                                      ((t) => ((TToken)t).PersonInCharge) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).Reason),
                                      ((t,v) => ((TToken)t).Reason = v ),
                                      ((t) => ((TToken)t).Reason) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).Diagnosis),
                                      ((t,v) => ((TToken)t).Diagnosis = v ),
                                      ((t) => ((TToken)t).Diagnosis) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).RadiationDuration),
                                      ((t,v) => ((TToken)t).RadiationDuration = v ),
                                      ((t) => ((TToken)t).RadiationDuration) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).TubeVoltage),
                                      ((t,v) => ((TToken)t).TubeVoltage = v ),
                                      ((t) => ((TToken)t).TubeVoltage) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((TToken)t).TubeCurrent),
                                      ((t,v) => ((TToken)t).TubeCurrent = v ),
                                      ((t) => ((TToken)t).TubeCurrent) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((SlidaTokenBase)t).AddressOfSender),
                                      ((t,v) => ((TToken)t).AddressOfSender = v ),
                                      ((t) => ((TToken)t).AddressOfSender) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((SlidaTokenBase)t).AddressOfReceiver),
                                      ((t,v) => ((TToken)t).AddressOfReceiver = v ),
                                      ((t) => ((TToken)t).AddressOfReceiver) ),
                new TokenMapperEntry( (t) => Extensions.SlidaExpression.GetName(() => ((XrayBookTToken)t).DoseAreaProduct),
                                      ((t,v) => ((XrayBookTToken)t).DoseAreaProduct = v ),
                                      ((t) => ((XrayBookTToken)t).DoseAreaProduct) )
            };
        }

        /// <summary>
        /// Only property this type adds to the table, through the final entry. Get and set pass
        /// straight through to the backing field, with no check, so any string, including null or
        /// empty, is stored as given.
        /// </summary>
        public string DoseAreaProduct { get => _doseAreaProduct; set => _doseAreaProduct = value; }
    }
}
