/*
 * Loads localized indication texts from the exposure resources as five collections: common, ceph,
 * 3D, pan and intraoral. The constructor builds each collection once with GetTextTemplates. That
 * method scans a resource set for keys with a button prefix, pairs each key with the diagnosis
 * text whose key has the matching text prefix and the same suffix, and sorts the results by the
 * parsed index. If the requested culture yields nothing, the invariant culture is scanned instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using Evvovik.Exposure.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;

#nullable enable

namespace Evvovik.Exposure.Common
{
    public class SnippetRepository : ISnippetRepository
    {
        private readonly IReadOnlyCollection<IndicationText> _textTemplates;
        private readonly IReadOnlyCollection<IndicationText> _textTemplatesForCeph;
        private readonly IReadOnlyCollection<IndicationText> _textTemplatesFor3D;
        private readonly IReadOnlyCollection<IndicationText> _textTemplatesForPan;
        private readonly IReadOnlyCollection<IndicationText> _textTemplatesForIntraoral;

        public SnippetRepository(CultureInfo culture)
        {
            _textTemplates = GetTextTemplates(culture, "ButtonText_COMMON_", "Diag_COMMON_");
            // Prefixes pair up within a category, so the key ButtonText_CEPH_3 is matched with
            // Diag_CEPH_3.
            _textTemplatesForCeph = GetTextTemplates(culture, "ButtonText_CEPH_", "Diag_CEPH_");
            _textTemplatesFor3D = GetTextTemplates(culture, "ButtonText_3D_", "Diag_3D_");
            // The pan collection is read from keys that carry the OPG prefix.
            _textTemplatesForPan = GetTextTemplates(culture, "ButtonText_OPG_", "Diag_OPG_");
            _textTemplatesForIntraoral = GetTextTemplates(culture, "ButtonText_IO_", "Diag_IO_");
        }

        public IReadOnlyCollection<IndicationText> TextTemplates
        {
            get { return _textTemplates; }
        }

        public IReadOnlyCollection<IndicationText> TextTemplatesForCeph
        {
            get { return _textTemplatesForCeph; }
        }

        public IReadOnlyCollection<IndicationText> TextTemplatesFor3D
        {
            get { return _textTemplatesFor3D; }
        }

        public IReadOnlyCollection<IndicationText> TextTemplatesForPan
        {
            get { return _textTemplatesForPan; }
        }

        public IReadOnlyCollection<IndicationText> TextTemplatesForIntraoral
        {
            get { return _textTemplatesForIntraoral; }
        }

        private static IReadOnlyCollection<IndicationText> GetTextTemplates(CultureInfo culture,
            string buttonResourcePrefix, string textResourcePrefix)
        {
            // Passing tryParents as true lets a culture without its own resources fall back to its
            // parent cultures.
            var templateDict = FillTemplateDictionary(Evvovik.Exposure.Resources.Properties.Resources.ResourceManager.GetResourceSet(culture, true, true),
                buttonResourcePrefix, textResourcePrefix);

            // Only an empty result triggers the invariant fallback, and invariant entries are
            // never merged into a non-empty result.
            if (!templateDict.Any())
            {
                templateDict = FillTemplateDictionary(
                    Evvovik.Exposure.Resources.Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true),
                    buttonResourcePrefix, textResourcePrefix);
            }

            // Dictionary order is not defined, so sorting by Index sets the display order, and
            // entries whose suffix is not numeric share Index 0.
            return templateDict.Values.OrderBy(indicationText => indicationText.Index).ToList();
        }

        private static IDictionary<string, IndicationText> FillTemplateDictionary(ResourceSet? resourceSet,
            string buttonResourcePrefix, string textResourcePrefix)
        {
            IDictionary<string, IndicationText> templateDictionary = new Dictionary<string, IndicationText>();

            foreach (DictionaryEntry entry in resourceSet!)
            {
                var buttonResourceId = entry.Key.ToString()!;
                if (buttonResourceId.StartsWith(buttonResourcePrefix))
                {
                    var buttonText = (string) entry.Value!;
                    // The suffix after the button prefix serves as both the diagnosis key suffix
                    // and the index, so ButtonText_IO_12 looks up Diag_IO_12 and gets Index 12.
                    var buttonIndex = buttonResourceId.Substring(buttonResourcePrefix.Length);
                    // ResourceSet.GetString returns null when no entry has that name, so a button
                    // without a diagnosis entry keeps a null diagnosis text.
                    var diagnoseText = resourceSet.GetString(textResourcePrefix + buttonIndex);
                    // The result of TryParse is ignored, so a failed parse leaves index at 0.
                    int.TryParse(buttonIndex, out var index);
                    var indicationText = new IndicationText(index, buttonText, diagnoseText);

                    // Keys are full resource names, which are unique within a set, so each button
                    // entry adds exactly one template.
                    templateDictionary[buttonResourceId] = indicationText;
                }
            }

            return templateDictionary;
        }
    }
}
