using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using System.Diagnostics;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore
{
    /// <summary>
    /// Represents a helper class for modifying <see cref="INToken"/>s and
    /// <see cref="SlidaToken"/>s to not have properties that contain
    /// an empty string to avoid validation errors when receiving them.
    /// </summary>
    public abstract class SlidaTokenMigration
    {
        /// <summary>
        /// Modifies the given <see cref="TokenEntry"/> to not have properties
        /// with empty strings as their value.
        /// </summary>
        /// <param name="tokenEntry">A <see cref="TokenEntry"/> which should be modified.</param>
        /// <returns>A modified copy of the current <see cref="TokenEntry"/>.</returns>
        public static TokenEntry ModifyTokenEntry(TokenEntry tokenEntry)
        {
            // The token is changed in place and the same entry object is returned, not a copy.
            tokenEntry.Token = Modify(tokenEntry.Token);

            return tokenEntry;
        }

        /// <summary>
        /// Modifies the given <see cref="ISlidaToken"/> to not have properties
        /// with empty strings as their value.
        /// </summary>
        /// <param name="token">A <see cref="ISlidaToken"/> which should be modified.</param>
        /// <returns>A modified copy of the current <see cref="ISlidaToken"/>.</returns>
        public static ISlidaToken Modify(ISlidaToken token)
        {
            // Whitespace-only names count as empty too, so "  " is also replaced by a dash.
            if (string.IsNullOrWhiteSpace(token.IdData.FirstName))
            {
                // Debug.WriteLine only emits in debug builds; release builds replace the value
                // silently.
                Debug.WriteLine($"{nameof(IPatientIdentification.FirstName)} must not be null!");
                // A single dash fills the field so the receiving side's validation accepts the
                // token.
                token.IdData.FirstName = "-";
            }

            if (string.IsNullOrWhiteSpace(token.IdData.LastName))
            {
                Debug.WriteLine($"{nameof(IPatientIdentification.LastName)} must not be null!");
                token.IdData.LastName                  = "-";
            }

            // A user token carries its own name fields apart from IdData, so both pairs must be
            // filled.
            if(token is IUToken uToken)
            {
                if (string.IsNullOrWhiteSpace(uToken.FirstName))
                {
                    Debug.WriteLine($"{nameof(IUToken.FirstName)} must not be null!");
                    uToken.FirstName = "-";
                }

                if (string.IsNullOrWhiteSpace(uToken.LastName))
                {
                    Debug.WriteLine($"{nameof(IUToken.LastName)} must not be null!");
                    uToken.LastName      = "-";
                }
            }

            // The same instance comes back, so callers holding the old reference see the changes.
            return token;
        }
    }
}
