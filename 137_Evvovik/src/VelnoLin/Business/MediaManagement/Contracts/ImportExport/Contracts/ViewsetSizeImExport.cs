/*
 * Holds the total width and height of a viewset as doubles, both zero until set.
 */
using VelnoLin.Resources;
using System.Xml.Serialization;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class ViewsetSizeImExport
    {
        public double Width { get; set; } = 0;
        public double Height { get; set; } = 0;
    }
}
