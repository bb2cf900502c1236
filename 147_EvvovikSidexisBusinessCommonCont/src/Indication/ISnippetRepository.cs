namespace Evvovik.Sidexis.Business.Common.Contracts.Indication
{
    using System.Collections.Generic;

    /// <summary>
    /// Read-only sets of indication text templates: a general set plus one each for Ceph, 3D, Pan
    /// and intraoral.
    /// </summary>
    public interface ISnippetRepository
    {
        IReadOnlyCollection<IndicationText> TextTemplates { get; }

        IReadOnlyCollection<IndicationText> TextTemplatesForCeph { get; }

        IReadOnlyCollection<IndicationText> TextTemplatesFor3D { get; }

        IReadOnlyCollection<IndicationText> TextTemplatesForPan { get; }

        IReadOnlyCollection<IndicationText> TextTemplatesForIntraoral { get; }
    }
}
