/*
 * Gives each token an index-driven property map: a derived class fills tokenPropertyMap with
 * entries whose setter, getter and name delegates tie field positions to properties. Populate
 * writes one payload into the property at a position. GetContentAsList reads all values back in
 * map order. ToString lists name/value pairs and brackets sensitive values. The map must be set
 * before Populate or GetContentAsList is called.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    /// <summary>
    /// Baseclass for all slida tokens.
    /// </summary>
    public abstract partial class SlidaTokenBase : ISlidaToken
    {
        /// <summary>
        /// The position in this list is the field index that Populate takes. While the list is
        /// null, Populate throws and ToString leaves out the field listing.
        /// </summary>
        protected List<TokenMapperEntry> tokenPropertyMap;

        /// <summary>
        /// Both arguments are required. An empty index list is allowed, and the caller's list
        /// reference is stored as it is.
        /// </summary>
        protected SlidaTokenBase(TokenType tokenType, List<int> lessImportantFieldIndexes)
        {
            if (tokenType == null)
            {
                throw new System.ArgumentNullException(nameof(tokenType));
            }
            if (lessImportantFieldIndexes is null)
            {
                throw new System.ArgumentNullException(nameof(lessImportantFieldIndexes));
            }
            TokenType = tokenType;
            IdData = new PatientIdentification();
            LessImportantFieldIndexes = lessImportantFieldIndexes;
        }

        public virtual void Populate(int index, string payload)
        {
            if (tokenPropertyMap is null)
            {
                throw new NullReferenceException("tokenPropertyMap");
            }

            // Indexes outside the map are dropped silently. For example, with 5 entries, index 5
            // or -1 returns without any change.
            if (index >= tokenPropertyMap.Count || index < 0)
            {
                return;
            }

            tokenPropertyMap[index].SetAction.Invoke(this, payload);
        }

        public List<string> GetContentAsList()
        {
            // Returns one string per map entry, in map order, so each result index matches the
            // index that Populate takes.
            return tokenPropertyMap.Select(x => x.GetFunc.Invoke(this)).ToList();
        }

        public string AddressOfSender { get; set; }

        public string AddressOfReceiver { get; set; }

        /// <summary>
        /// The type of this token.
        /// </summary>
        public TokenType TokenType { get; private set; }

        /// <summary>
        /// Gets the patient identification data that the token holds.
        /// </summary>
        public IPatientIdentification IdData { get; private set; }

        public List<int> LessImportantFieldIndexes { get; private set; }

        public override string ToString()
        {
            var tokenTypeString = TokenType?.ToString() ?? "Unknown";
            var result = SlidaExpression.GetName(() => ((ISlidaToken)this).TokenType.ToString()) + "='" + tokenTypeString + "'.";
            if (tokenPropertyMap != null)
            {
                // Each entry renders as name='value', and the entries are joined by semicolons,
                // e.g. LastName='[[ x ]]';StationName='y'.
                var tokenPropertyMapValueStrings = tokenPropertyMap.Select(GetEncryptedPropertyMapValue);
                result += " '" + string.Join(";", tokenPropertyMapValueStrings) + "'.";
            }

            return result;
        }

        private string GetEncryptedPropertyMapValue(TokenMapperEntry propertyEntry)
        {
            var propertyName = propertyEntry.GetPropertyNameFunc.Invoke(this);
            var propertyValue = propertyEntry.GetFunc.Invoke(this) ?? String.Empty;
            // Null or empty values show as '' with no brackets, so only non-empty sensitive values
            // get marked.
            if (string.IsNullOrEmpty(propertyValue))
            {
                return $"{propertyName}='{propertyValue}'";
            }
            if (ShouldEncryptPropertyValue(propertyName))
            {
                propertyValue = $"[[ {propertyValue} ]]";
            }
            return $"{propertyName}='{propertyValue}'";
        }

        /// <summary>
        /// Matching is by exact, case-sensitive property name. Three names come from the
        /// identification interface and three are literal strings.
        /// </summary>
        private bool ShouldEncryptPropertyValue(string propertyName)
        {
            if (propertyName == nameof(IPatientIdentification.FirstName) ||
                propertyName == nameof(IPatientIdentification.LastName) ||
                propertyName == nameof(IPatientIdentification.DateOfBirth) ||
                propertyName == "Diagnosis" ||
                propertyName == "PersonInCharge" ||
                propertyName == "Reason")
            {
                return true;
            }
            return false;
        }
    }
}
