using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Evvovik.MediaStorage.Save
{
	public class CombiFaceScanBlobs
	{
		/// <summary>
		/// The mesh, texture and volume parts are matched by these NGTypeID values, compared
		/// without case, curly braces or dashes.
		/// </summary>
		private const string MESHTAGGUID = "A506ED7C-2A79-4EC6-9D63-39C2736A3D2D";
		private const string TEXTURETAGGUID = "A98D6A65-4383-4A7B-9748-AADA1794C089";
		private const string VOLUMETAGGUID = "C45CDEF0-48FE-4516-89A7-000000000002";
		/// <summary>
		/// Several nodes can share the volume type, and only the one with this name attribute
		/// counts as the volume.
		/// </summary>
		private const string VOLUMENAME = "Volume_000";

		/// <summary>
		///     Create class by a given <see cref="XDocument" /> which is the companion object.
		/// </summary>
		public CombiFaceScanBlobs(XDocument compositeXML)
		{
			MeshNode = GetNodeWithIdByGuid(compositeXML, MESHTAGGUID);
			TextureNode = GetNodeWithIdByGuid(compositeXML, TEXTURETAGGUID);
			// Only the volume lookup gets a name filter, so duplicate mesh or texture nodes make
			// Single throw.
			VolumeNode = GetNodeWithIdByGuid(compositeXML, VOLUMETAGGUID, VOLUMENAME);
		}

		public XElement MeshNode { get; }
		public XElement VolumeNode { get; }
		public XElement TextureNode { get; }

		/// <summary>
		///     Definition across all volume-related logic.
		/// </summary>
		public bool HasVolume => VolumeNode != null;

		/// <summary>
		///     Definition across all face-scan-related logic.
		/// </summary>
		public bool HasFaceScan => MeshNode != null && TextureNode != null;

		/// <summary>
		///     Get volume guid blob id. Logged guids does have leading and tailing curlies!
		/// </summary>
		public string VolumeGuid()
		{
			// These return the id as written in the XML, curly braces included, and throw if the
			// node is missing; check HasVolume or HasFaceScan first.
			return (string)VolumeNode.Attribute("id");
		}

		/// <summary>
		///     Get texture guid blob id. Logged guids does have leading and tailing curlies!
		/// </summary>
		public string TextureGuid()
		{
			return (string)TextureNode.Attribute("id");
		}

		/// <summary>
		///     Get mesh guid blob id. Logged guids does have leading and tailing curlies!
		/// </summary>
		public string MeshGuid()
		{
			return (string)MeshNode.Attribute("id");
		}

		/// <summary>
		///     Search in the given xml document for a <see cref="XElement" /> by the searched property type (NG_TYPE) and the raw
		///     blob id (444EB638-0F15-479C-BB21-FD105C033AF8)
		/// </summary>
		/// <param name="compositeXML"></param>
		/// <param name="guid"></param>
		/// <param name="nameFilter">Optional string reference to filter all matching elements for a concrete file name.</param>
		/// <exception cref="InvalidDataException"></exception>
		private static XElement GetNodeWithIdByGuid(XDocument compositeXML, string guid, string nameFilter = null)
		{
			var elements = FindCompositeByGuid(compositeXML, "NGTypeID", guid);

			// face scans may not be stored
			if (elements.Count == 0) {
				return null;
			}

			XElement match;

			// single hit, otherwise do further analysis
			if (elements.Count > 1) {
				if (nameFilter != null) {
					var results = elements.Where(xElement => HasName(xElement, nameFilter)).ToArray();

					if (results.Length > 1) {
						throw new InvalidDataException("Ambiguous NGTypeID " + guid + ", name filter was: " + nameFilter);
					}

					// If no element has the filter name, the node counts as absent.
					if (results.Length == 0) {
						return null;
					}

					match = results.Single();
				}
				else {
					match = elements.Single();
				}
			}
			else {
				match = elements.Single();
			}

			// Every returned node is guaranteed a non-blank id attribute.
			if (string.IsNullOrWhiteSpace((string)match.Attribute("id"))) {
				throw new InvalidDataException("Missing id attribute in composite");
			}

			return match;
		}

		private static bool HasName(XElement element, string nameFilter)
		{
			var nameValue = (string)element.Attribute("name");
			return nameValue == nameFilter;
		}

		/// <summary>
		///     Get all matching XML nodes by the searched property which is expected in the xml document.
		/// </summary>
		/// <param name="xmlDocument"></param>
		/// <param name="tag"></param>
		/// <param name="guid"></param>
		private static List<XElement> FindCompositeByGuid(XDocument xmlDocument, string tag, string guid)
		{
			// Define the regex pattern to remove curlies and dashes.
			var regex = new Regex("[{}-]");
			var compositeNodes = new List<XElement>();
			tag = tag.ToLower();
			// The guid is normalized the same way as each XML value, so "{A506ED7C-...}" and
			// "a506ed7c..." match.
			guid = regex.Replace(guid.ToLower(), string.Empty);

			foreach (var node in xmlDocument.Descendants("PROPERTY")) {
				var xmlValue = node.Attribute("value");
				var xmlName = node.Attribute("name");

				if (xmlName == null || xmlValue == null) {
					continue;
				}


				// The attribute name is compared without case, so "NGTYPEID" also matches.
				var valueToCheck = xmlName.Value.ToLower();
				var guidValue = regex.Replace(xmlValue.Value.ToLower(), string.Empty);


				if (valueToCheck == tag && guidValue == guid && node.Parent != null) {
					// The match is the PROPERTY's parent, which holds the id and name attributes.
					compositeNodes.Add(node.Parent);
				}
			}

			return compositeNodes;
		}
	}
}
