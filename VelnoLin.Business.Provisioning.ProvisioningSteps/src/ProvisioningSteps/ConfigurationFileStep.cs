using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Writes values into XML configuration files. Each key is an XPath from the document to an
    /// element or attribute; every node it selects gets the value. A missing attribute is added
    /// when its element exists exactly once. A file that does not exist, or a key that selects
    /// nothing, fails the step before any file is saved.
    /// </summary>
    public class ConfigurationFileStep : ActionStep<ModifyXmlConfigurationFilesRequest>
    {
        /// <summary>
        /// Every file is loaded and changed in memory before any is saved. A missing file or a key
        /// that selects nothing therefore leaves all files untouched.
        /// </summary>
        protected override IResponse Execute(ModifyXmlConfigurationFilesRequest request)
        {
            var documents = new List<(ConfigurationFileDescriptor Descriptor, XDocument Document)>();

            foreach (var descriptor in request.ConfigurationFileDescriptors)
            {
                if (!File.Exists(descriptor.FilePath))
                {
                    throw new FileNotFoundException($"The configuration file '{descriptor.FilePath}' does not exist.", descriptor.FilePath);
                }

                // PreserveWhitespace here and DisableFormatting on save keep the file's layout as
                // it was.
                var document = XDocument.Load(descriptor.FilePath, LoadOptions.PreserveWhitespace);
                foreach (var pair in descriptor.Values)
                {
                    SetValue(document, pair.Key, pair.Value, descriptor.FilePath);
                }

                documents.Add((descriptor, document));
            }

            var response = new Response { Succeeded = true };
            foreach (var (descriptor, document) in documents)
            {
                document.Save(descriptor.FilePath, SaveOptions.DisableFormatting);
                response.AppendInfo("Configuration file '{0}' updated ({1} value(s)).", descriptor.FilePath, descriptor.Values.Count);
            }

            return response;
        }

        private static void SetValue(XDocument document, string xPath, string value, string filePath)
        {
            var nodes = ((IEnumerable<object>)document.XPathEvaluate(xPath)).ToList();

            if (nodes.Count == 0)
            {
                // For "/a/b/@c", the owner is "/a/b" and the attribute is "c". A key with no "/@"
                // after its first character cannot be added and throws.
                var separator = xPath.LastIndexOf("/@", StringComparison.Ordinal);
                var owners = separator > 0 ? document.XPathSelectElements(xPath.Substring(0, separator)).ToList() : new List<XElement>();
                if (owners.Count != 1)
                {
                    throw new InvalidOperationException($"'{xPath}' selects nothing in the configuration file '{filePath}'.");
                }

                // A null value removes the attribute instead of setting it.
                owners[0].SetAttributeValue(xPath.Substring(separator + 2), value);
                return;
            }

            foreach (var node in nodes)
            {
                switch (node)
                {
                    case XAttribute attribute:
                        attribute.Value = value ?? string.Empty;
                        break;
                    case XElement element:
                        // Setting Value replaces all child nodes of the element with this text.
                        element.Value = value ?? string.Empty;
                        break;
                    default:
                        throw new InvalidOperationException($"'{xPath}' in the configuration file '{filePath}' selects neither an element nor an attribute.");
                }
            }
        }
    }
}
