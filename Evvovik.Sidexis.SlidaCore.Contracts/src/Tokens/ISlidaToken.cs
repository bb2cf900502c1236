using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// A SLIDA token: a type and an ordered list of text fields.
    /// </summary>
    public interface ISlidaToken
    {
        TokenType TokenType { get; }

        /// <summary>
        /// The patient the token is about.
        /// </summary>
        IPatientIdentification IdData { get; }

        string AddressOfSender { get; set; }

        string AddressOfReceiver { get; set; }

        /// <summary>
        /// Indexes of the fields that may be shortened when the token is too long to send.
        /// </summary>
        List<int> LessImportantFieldIndexes { get; }

        /// <summary>
        /// Sets the field at the given position from its protocol text.
        /// </summary>
        void Populate(int index, string payload);

        /// <summary>
        /// The fields' protocol text, in field order.
        /// </summary>
        List<string> GetContentAsList();
    }
}
