/*
 * Holds a new-patient "N" token whose fields can be read and written by name through a static
 * table of mapper entries. Each entry pairs a name taken from a property expression with a setter
 * lambda and a getter lambda. Code holding only the table can move values in and out by name. The
 * permanent dentist value is filtered whenever it is set, including when it is set through the
 * table.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens;

public partial class NToken : SlidaTokenBase, INToken
{
    /// <summary>
    /// Each lambda casts its token argument to NToken, so an entry used on a token of another type
    /// throws InvalidCastException. The order is the four IdData fields, then Sex, PermanentDentist
    /// and the two addresses.
    /// </summary>
    private static readonly List<TokenMapperEntry> _nTokenPropertyMap = new()
    {
        new TokenMapperEntry(
            t => SlidaExpression.GetName(() => ((NToken)t).IdData.LastName),
            (t, v) => ((NToken)t).IdData.LastName = v,
            t => ((NToken)t).IdData.LastName
        ),
        new TokenMapperEntry(
            t => SlidaExpression.GetName(() => ((NToken)t).IdData.FirstName),
            (t, v) => ((NToken)t).IdData.FirstName = v,
            t => ((NToken)t).IdData.FirstName
        ),
        new TokenMapperEntry(
            t => SlidaExpression.GetName(() => ((NToken)t).IdData.DateOfBirth),
            (t, v) => ((NToken)t).IdData.DateOfBirth = v,
            t => ((NToken)t).IdData.DateOfBirth
        ),
        new TokenMapperEntry(
            t => SlidaExpression.GetName(() => ((NToken)t).IdData.ExternalCardId),
            (t, v) => ((NToken)t).IdData.ExternalCardId = v,
            t => ((NToken)t).IdData.ExternalCardId
        ),
        new TokenMapperEntry(
            t => SlidaExpression.GetName(() => ((NToken)t).Sex),
            (t, v) => ((NToken)t).Sex = v,
            t => ((NToken)t).Sex
        ),
        new TokenMapperEntry(
            t => SlidaExpression.GetName(() => ((NToken)t).PermanentDentist),
            (t, v) => ((NToken)t).PermanentDentist = v,
            t => ((NToken)t).PermanentDentist
        ),
        new TokenMapperEntry(
            t => SlidaExpression.GetName(() => ((NToken)t).AddressOfSender),
            (t, v) => ((NToken)t).AddressOfSender = v,
            t => ((NToken)t).AddressOfSender
        ),
        new TokenMapperEntry(
            t => SlidaExpression.GetName(() => ((NToken)t).AddressOfReceiver),
            (t, v) => ((NToken)t).AddressOfReceiver = v,
            t => ((NToken)t).AddressOfReceiver
        )
    };

    private string _permanentDentist;

    public string Sex { get; set; }

    public string PermanentDentist
    {
        get => _permanentDentist;
        // Null is stored as null, and any other value is stored only after FilterInvalidChars, so
        // the getter may return a different string from the one assigned.
        set => _permanentDentist = value?.FilterInvalidChars();
    }

    /// <summary>
    /// Builds a new TokenType with code "N" on every read instead of reusing one instance.
    /// </summary>
    public static TokenType NTokenType => new("N");

    /// <summary>
    /// The text holds only the four IdData fields and leaves out Sex, the dentist and the
    /// addresses.
    /// </summary>
    public override string ToString()
        => "N-Token new patient lastname: [[ " + IdData.LastName
                                               + " ]]; new patient firstname: [[ "
                                               + IdData.FirstName
                                               + "; ]] new patient birthdate: [[ "
                                               + IdData.DateOfBirth
                                               + "; ]] new patient external card id: "
                                               + IdData.ExternalCardId;
}
