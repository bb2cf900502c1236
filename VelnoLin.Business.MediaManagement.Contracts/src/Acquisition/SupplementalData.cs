
namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The supplemental data block of a classic image file (fixed-size, zero-terminated byte fields).
    /// </summary>
    public class SupplementalData
    {
        public byte[] SzVersion { get; set; }

        public byte[] SzExtID { get; set; }

        public byte[] SzTreat { get; set; }

        public byte[] SzAutoCorr { get; set; }

        public byte[] SzXRayParam { get; set; }

        public byte[] SzTakeType { get; set; }

        public byte[] RgchReserved { get; set; }

        public byte[] RgchHeadEnd { get; set; }

        public uint UdwTakeID { get; set; }

        public uint UdwIntID { get; set; }
    }
}
