/*
 * A rectangle given by origin X, Y and size Width, Height as doubles. All four default to zero,
 * giving an empty rectangle at the origin.
 */
using VelnoLin.Resources;
using System.Xml.Serialization;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class ViewboxRectImExport
    {
        public double X { get; set; } = 0;
        public double Y { get; set; } = 0;
        public double Width { get; set; } = 0;
        public double Height { get; set; } = 0;
    }
}
