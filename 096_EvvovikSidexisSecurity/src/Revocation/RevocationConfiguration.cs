using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Security.Revocation
{
  /// <summary>
  /// The configuration contract for revocation (requires signature (directly or indirectly) with the Sidexis[Issuer] marker).
  /// </summary>
  [RequiresSignature(WellKnownCertificates.SidexisIssuer)]
  public class RevocationConfiguration : IVersionableConfiguration
  {
    /// <summary>
    /// Gets or sets the list of revoked certificates.
    /// </summary>
    /// <value>
    /// The revoked certificates.
    /// </value>
    public HashSet<string> RevokedCertificates { get; set; }

    /// <summary>
    /// Gets or sets the list of revoked identity keys.
    /// </summary>
    /// <value>
    /// The revoked identity.
    /// </value>
    public HashSet<string> RevokedIdentityKeys { get; set; }

    /// <summary>
    /// Gets the type identifier (used for serialization binding).
    /// </summary>
    /// <value>
    /// The type identifier.
    /// </value>
    public string TypeIdentifier => nameof(RevocationConfiguration);

    /// <summary>
    /// Initializes a new instance of the <see cref="RevocationConfiguration"/> class.
    /// </summary>
    public RevocationConfiguration()
    {
      // OrdinalIgnoreCase makes lookups ignore letter case, so "AB12" and "ab12" count as one
      // revoked entry.
      RevokedCertificates = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      // Both sets start empty rather than null, so a configuration that lists nothing means
      // nothing is revoked; a deserializer that assigns null through the public setters would
      // replace these sets and drop the case-insensitive comparer.
      RevokedIdentityKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }
  }
}
