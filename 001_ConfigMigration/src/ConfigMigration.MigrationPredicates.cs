/*
 * Nested helpers that test XML nodes, strings, configuration items and Guids for a match.
 * MigrationPredicates pairs instance checks with static delegate fields of matching signatures,
 * and each blacklist entry compares an incoming Guid with its own stored field.
 */
using ConfigMigration.Contracts;

using VelnoLin.Tools.Extensions;

using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;

using System;
using System.Xml;

namespace ConfigMigration
{
    public partial class ConfigMigration : IConfigMigration
    {
        private sealed class MigrationPredicates
        {
            public static readonly MigrationPredicates SharedInstance = new MigrationPredicates();

            public static Func<XmlNode, bool> NodeMatcher;

            public static Func<string, bool> ValueFragmentMatcher;

            public static Func<string, bool> ItemNameMatcher;

            public static Predicate<OrderProductionConfigurationItem> ProductionItemMatcher;

            internal bool IsNameNodeWithValue(XmlNode childNode)
            {
                // Both the name and text tests must pass; the name comparison is case-sensitive,
                // and text of only spaces fails the whitespace test.
                return childNode.Name.Equals("NAME")
                    && StringExtensions.IsNotNullOrEmpty(childNode.InnerText)
                    && StringExtensions.IsNotNullOrWhiteSpace(childNode.InnerText);
            }

            internal bool IsSerialNumberValue(string valueFragment)
            {
                // Prefix test is case-sensitive, so "SERIALNUMBER=12" matches but
                // "serialNumber=12" does not.
                return valueFragment.StartsWith("SERIALNUMBER");
            }

            internal bool IsOffManName(string item)
            {
                return item.StartsWith("OffManName");
            }

            internal bool IsSiRoeControlItem(OrderProductionConfigurationItem opci)
            {
                // String equality is exact and ordinal, so a null PartnerName gives false.
                return opci.PartnerName == "SiRoeCtl";
            }
        }

        private sealed class PluginBlacklistEntry
        {
            public Guid pluginGuid;

            public Func<Guid, bool> GuidMatcher;

            /// <summary>
            /// Guid.Equals compares by value, so a separately parsed Guid with identical digits
            /// still matches.
            /// </summary>
            internal bool MatchesPluginGuid(Guid entry)
            {
                return entry.Equals(pluginGuid);
            }
        }

        private sealed class SectionBlacklistEntry
        {
            public Guid sectionNameAsGuid;

            public Func<Guid, bool> SectionGuidMatcher;

            internal bool MatchesSectionGuid(Guid entry)
            {
                return entry.Equals(sectionNameAsGuid);
            }
        }
    }
}
