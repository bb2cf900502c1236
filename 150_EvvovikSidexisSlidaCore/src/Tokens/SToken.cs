/*
 * Defines the "S" token kind and a fixed table of nine mapped properties: four from IdData (name,
 * birth date, external card id) and five on the token itself (station, call date and time, sender
 * and receiver addresses). Each entry bundles a property name with a getter and setter delegate
 * over an untyped token argument.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;


namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public partial class SToken : StationRelevantExpiringToken, ISToken
    {
        /// <summary>
        /// Each read creates a new TokenType with code "S" rather than returning a cached instance.
        /// </summary>
        public static TokenType STokenType => new TokenType("S");

		#region Properties

		/// <summary>
		/// Every delegate casts its argument to SToken, so passing another token type throws
		/// InvalidCastException. The four IdData entries also read through IdData, so they throw
		/// NullReferenceException when it is null. Each name comes from SlidaExpression.GetName
		/// over the same member access its getter and setter use.
		/// </summary>
		private static readonly List<TokenMapperEntry> _sTokenPropertyMap = new List<TokenMapperEntry>
		{
			new TokenMapperEntry { PropertyName = t => SlidaExpression.GetName(() => ((SToken)t).IdData.LastName), GetterFunc = t => ((SToken)t).IdData.LastName, SetterFunc = (t, v) => ((SToken)t).IdData.LastName = v },
			new TokenMapperEntry { PropertyName = t => SlidaExpression.GetName(() => ((SToken)t).IdData.FirstName), GetterFunc = t => ((SToken)t).IdData.FirstName, SetterFunc = (t, v) => ((SToken)t).IdData.FirstName = v },
			new TokenMapperEntry { PropertyName = t => SlidaExpression.GetName(() => ((SToken)t).IdData.DateOfBirth), GetterFunc = t => ((SToken)t).IdData.DateOfBirth, SetterFunc = (t, v) => ((SToken)t).IdData.DateOfBirth = v },
			new TokenMapperEntry { PropertyName = t => SlidaExpression.GetName(() => ((SToken)t).IdData.ExternalCardId), GetterFunc = t => ((SToken)t).IdData.ExternalCardId, SetterFunc = (t, v) => ((SToken)t).IdData.ExternalCardId = v },
			new TokenMapperEntry { PropertyName = t => SlidaExpression.GetName(() => ((SToken)t).StationName), GetterFunc = t => ((SToken)t).StationName, SetterFunc = (t, v) => ((SToken)t).StationName = v },
			new TokenMapperEntry { PropertyName = t => SlidaExpression.GetName(() => ((SToken)t).DateOfCall), GetterFunc = t => ((SToken)t).DateOfCall, SetterFunc = (t, v) => ((SToken)t).DateOfCall = v },
			new TokenMapperEntry { PropertyName = t => SlidaExpression.GetName(() => ((SToken)t).TimeOfCall), GetterFunc = t => ((SToken)t).TimeOfCall, SetterFunc = (t, v) => ((SToken)t).TimeOfCall = v },
			new TokenMapperEntry { PropertyName = t => SlidaExpression.GetName(() => ((SToken)t).AddressOfSender), GetterFunc = t => ((SToken)t).AddressOfSender, SetterFunc = (t, v) => ((SToken)t).AddressOfSender = v },
			new TokenMapperEntry { PropertyName = t => SlidaExpression.GetName(() => ((SToken)t).AddressOfReceiver), GetterFunc = t => ((SToken)t).AddressOfReceiver, SetterFunc = (t, v) => ((SToken)t).AddressOfReceiver = v },
		};
		#endregion Properties
	}
}
