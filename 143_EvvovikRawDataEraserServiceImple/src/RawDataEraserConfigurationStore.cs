/*
 * Keeps the eraser overview as an XML file in a given folder, and the constructor creates an empty
 * file if none exists. Read deserializes the file and falls back to an empty overview when the
 * file is missing or unreadable. While reading, an EffectivePeroidInDays element with no mapped
 * member is copied into the category's effective period, and the file is then rewritten through
 * Overwrite in the current format.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Services.Common.Contracts;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
    public sealed class RawDataEraserConfigurationStore
    {
        #region Fields

        private static readonly string DEFAULT_CONFIGURATION_FILENAME = string.Format("{0}.{1}", "RawDataEraserConfigurationStore", "xml");

        private readonly ILogger _logger;
        private readonly XmlSerializer _xmlSerializer;
        private readonly string _path;
        /// <summary>
        /// Set once any EffectivePeroidInDays element is seen, and it makes Read rewrite the file.
        /// </summary>
        private bool _mustOverwrite;

        #endregion

        #region Constructors

        public RawDataEraserConfigurationStore(string eraserServiceBasePath, ILogger logger)
        {
            _logger = logger;
            _xmlSerializer = new XmlSerializer(typeof(EraserOverviewDatagram));
            _path = Path.Combine(eraserServiceBasePath, DEFAULT_CONFIGURATION_FILENAME);

            // A fresh folder thus starts with a file that holds an empty overview.
            if (!File.Exists(_path)) Overwrite(new EraserOverviewDatagram());
        }

        #endregion

        #region Methods

        public void Overwrite(EraserOverviewDatagram eraserOverviewDatagram)
        {
            // File.Create truncates an existing file, so the whole configuration is replaced.
            using (var fileStream = File.Create(_path))
            {
                _xmlSerializer.Serialize(fileStream, eraserOverviewDatagram);
            }
        }

        public EraserOverviewDatagram Read()
        {
            EraserOverviewDatagram categories;

            if (!File.Exists(_path))
            {
                _logger.Info(string.Concat("Configuration file ", _path, " does not exist. Creating a default configuration."));
                return new EraserOverviewDatagram();
            }

            try
            {
                using (var fileStream = File.OpenRead(_path))
                {
                    // UnknownElement fires for XML elements that have no matching member in the
                    // serialized type.
                    _xmlSerializer.UnknownElement += new XmlElementEventHandler(ReadEffectivePeriodInDays);
                    categories = (EraserOverviewDatagram)_xmlSerializer.Deserialize(fileStream);
                }
                // Rewriting stores the recovered values under the current element name.
                if (_mustOverwrite) Overwrite(categories);
            }
            catch (Exception ex)
            {
                _logger.Error(string.Concat("Configuration file ", _path, " could not be read. Creating a default configuration."), ex);
                // Any read or parse error gives an empty overview instead of an exception.
                categories = new EraserOverviewDatagram();
            }

            return categories;
        }

        private void ReadEffectivePeriodInDays(object sender, XmlElementEventArgs e)
        {
            var category = (RawDataCategoryDatagram)e.ObjectBeingDeserialized;
            if (e.Element.Name == "EffectivePeroidInDays")
            {
                // For example, <EffectivePeroidInDays>30</EffectivePeroidInDays> sets
                // EffectivePeriodInDays to 30, while a non-number makes int.Parse throw, which
                // Read catches.
                category.EffectivePeriodInDays = int.Parse(e.Element.InnerText);
                _mustOverwrite = true;
            }
        }

        #endregion
    }
}
