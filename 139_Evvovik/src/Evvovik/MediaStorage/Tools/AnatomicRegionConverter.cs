/*
 * Reads anatomic structure codes from a DICOM header and turns them into classic region code
 * strings. The header's PrimaryAnatomicStructureSequence text is parsed as XML. Each item in a
 * matching sequence is checked for the SNM3 coding scheme, and its code value is mapped through a
 * fixed table. The methods are chained in one LINQ pipeline and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Xml;

#nullable enable

namespace Evvovik.MediaStorage.Tools
{
	public class AnatomicRegionConverter
	{
		#region Conversion of Sites from SNM3 mapping back to classic version
		/// <summary>
		/// Tries to read the Anatomic Region Codes in Context from the Primary Anatomic Structure Sequence (SNM3)
		/// and transforms and merges them to a common list of 
		/// classical Anatomic Region Codes used in MEDIAMAN
		/// </summary>
		/// <param name="dicomHeaderReader">A DICOM reader loaded with a dataset to get the sites from.</param>
		/// <returns>A list of classical Anatomic Region Codes that matches the SNM3/Dicom CodesInContext and Transformations known to MEDIAMAN.</returns>
		public static IList<string> GetClassicRegionsFromDicom(DicomReader dicomHeaderReader)
		{
#nullable enable
			// Parses the XML, then takes every sequence element and flattens the code values of
			// all its items. Unmapped codes are dropped and the rest are sorted ascending with the
			// default string comparer. Duplicate codes are kept, not merged.
			IList<string> result = XDocumentUtil.SaveParse(dicomHeaderReader.DicomMediaInfo.PrimaryAnatomicStructureSequence)
				.Descendants("sequence")
				.SelectMany(TryGetSMN3AnatomicRegions)
				.Select(TryTransformSNM3CodeValueToClassicRegion)
				.Where(classicRegion => classicRegion != null)
				.Select(classicRegion => classicRegion!)
				.OrderBy(x => x ).ToList();
#nullable restore
			// An empty list is never returned: when no code maps, callers receive null.
			return result.Any() ? result : null;
		}

		private static IEnumerable<string?> TryGetSMN3AnatomicRegions(object sequence)
		{
			// A sequence without a name attribute casts to null and is skipped. Descendants also
			// reaches items nested deeper inside the sequence.
			return (string?)((XElement) sequence).Attribute("name") != "PrimaryAnatomicStructureSequence" ? Enumerable.Empty<string?>() : ((XContainer) sequence).Descendants("item").Select(TryGetSNM3Region);
		}

		private static string? TryGetSNM3Region(object item)
		{
			XNode node = (XNode)item;
			// Both XPath queries look only at the item's direct element children. The scheme must
			// equal SNM3 exactly. The result is the text of the first non-empty code value
			// element, or null when there is none.
			return node.XPathSelectElement("element[@tag='0008,0102' and . ='SNM3']") == null
				? null
				: (string?)node.XPathSelectElement("element[@tag='0008,0100' and . !='']");
		}

		private static string? TryTransformSNM3CodeValueToClassicRegion(string? codeValue)
		{
			// The match is exact and case-sensitive; for example, "T-54230" gives "16".
			switch (codeValue)
			{
				case "T-54210": return "18";
				case "T-54220": return "17";
				case "T-54230": return "16";
				case "T-54240": return "15";
				case "T-54250": return "14";
				case "T-54260": return "13";
				case "T-54270": return "12";
				case "T-54280": return "11";
				case "T-54290": return "21";
				case "T-54300": return "22";
				case "T-54310": return "23";
				case "T-54320": return "24";
				case "T-54330": return "25";
				case "T-54340": return "26";
				case "T-54350": return "27";
				case "T-54360": return "28";
				case "T-54370": return "38";
				case "T-54380": return "37";
				case "T-54390": return "36";
				case "T-54400": return "35";
				case "T-54410": return "34";
				case "T-54420": return "33";
				case "T-54430": return "32";
				case "T-54440": return "31";
				case "T-54450": return "41";
				case "T-54460": return "42";
				case "T-54470": return "43";
				case "T-54480": return "44";
				case "T-54490": return "45";
				case "T-54500": return "46";
				case "T-54510": return "47";
				case "T-54520": return "48";
				case "T-54610": return "51";
				case "T-54620": return "52";
				case "T-54630": return "53";
				case "T-54640": return "54";
				case "T-54650": return "55";
				case "T-54660": return "61";
				case "T-54670": return "62";
				case "T-54680": return "63";
				case "T-54690": return "64";
				case "T-54700": return "65";
				case "T-54710": return "81";
				case "T-54720": return "82";
				case "T-54730": return "83";
				case "T-54740": return "84";
				case "T-54750": return "85";
				case "T-54760": return "71";
				case "T-54770": return "72";
				case "T-54780": return "73";
				case "T-54790": return "74";
				case "T-54800": return "75";
				// Any unlisted code, including null, yields null, which the caller filters out.
				default:
					return null;
			}
		}
		#endregion

		public AnatomicRegionConverter()
		{
		}
	}
}
