/*
 * Stores one eraser datagram as an XML file whose name each derived store passes to the
 * constructor. Load reads it back and, on first use, writes a default datagram first, so a file
 * exists afterwards.
 */
using System.IO;
using System.Xml.Serialization;
using Evvovik.Sidexis.Services.Common.Contracts;

namespace Evvovik.MediaEraser.ServerModule
{
    internal abstract class EraserConfigurationStore
    {
        private const string XML_FILE_EXTENSION = "xml";

        protected EraserConfigurationStore(string eraserServiceBasePath, string fileName)
        {
            XmlSerializer = new XmlSerializer(typeof(EraserDatagram));
            // For base path "svc" and file name "media", Path becomes "svc\media.xml".
            Path = System.IO.Path.Combine(eraserServiceBasePath, string.Format("{0}.{1}", fileName, XmlFileExtension));
        }

        public string Path { get; }
        protected XmlSerializer XmlSerializer { get; }
        protected static string XmlFileExtension { get; } = XML_FILE_EXTENSION;

        public virtual void Save(EraserDatagram eraserDatagram)
        {
            // File.Create truncates any existing file, so each save fully replaces the previous
            // content.
            using (var fileStream = File.Create(Path))
                XmlSerializer.Serialize(fileStream, eraserDatagram);
        }

        public virtual EraserDatagram Load()
        {
            // A missing file is first written with an empty datagram, so the read below returns
            // that default instead of failing.
            if (!File.Exists(Path))
                Save(new EraserDatagram());

            using (var fileStream = File.OpenRead(Path))
                return (EraserDatagram)XmlSerializer.Deserialize(fileStream);
        }
    }
}
