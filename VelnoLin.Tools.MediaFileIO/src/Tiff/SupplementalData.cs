using System;

namespace VelnoLin.Tools.MediaFileIO.Tiff
{
    /// <summary>
    /// The supplemental data block of a classic image TIFF (private tag <see cref="TiffTagNames.SupplementalTagId"/>):
    /// fixed-size, zero-terminated text fields followed by two 32-bit ids (little endian).
    /// </summary>
    public class SupplementalData
    {
        internal static readonly int[] FieldSizes = { 16, 32, 64, 128, 256, 16, 32, 8 };

        /// <summary>The size of the serialized block in bytes.</summary>
        public static int BlockSize
        {
            get
            {
                int size = 8;
                foreach (var s in FieldSizes)
                    size += s;
                return size;
            }
        }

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

        /// <summary>Reads a block; missing bytes at the end read as zero.</summary>
        public static SupplementalData FromBytes(byte[] block)
        {
            var data = new SupplementalData();
            int offset = 0;
            byte[] Next(int size)
            {
                var field = new byte[size];
                if (offset < block.Length)
                    Buffer.BlockCopy(block, offset, field, 0, Math.Min(size, block.Length - offset));
                offset += size;
                return field;
            }
            data.SzVersion = Next(FieldSizes[0]);
            data.SzExtID = Next(FieldSizes[1]);
            data.SzTreat = Next(FieldSizes[2]);
            data.SzAutoCorr = Next(FieldSizes[3]);
            data.SzXRayParam = Next(FieldSizes[4]);
            data.SzTakeType = Next(FieldSizes[5]);
            data.RgchReserved = Next(FieldSizes[6]);
            data.RgchHeadEnd = Next(FieldSizes[7]);
            data.UdwTakeID = BitConverter.ToUInt32(Next(4), 0);
            data.UdwIntID = BitConverter.ToUInt32(Next(4), 0);
            return data;
        }

        /// <summary>Writes the block; longer fields are cut to their fixed size.</summary>
        public byte[] ToBytes()
        {
            var block = new byte[BlockSize];
            int offset = 0;
            void Put(byte[] field, int size)
            {
                if (field != null)
                    Buffer.BlockCopy(field, 0, block, offset, Math.Min(size, field.Length));
                offset += size;
            }
            Put(SzVersion, FieldSizes[0]);
            Put(SzExtID, FieldSizes[1]);
            Put(SzTreat, FieldSizes[2]);
            Put(SzAutoCorr, FieldSizes[3]);
            Put(SzXRayParam, FieldSizes[4]);
            Put(SzTakeType, FieldSizes[5]);
            Put(RgchReserved, FieldSizes[6]);
            Put(RgchHeadEnd, FieldSizes[7]);
            Put(BitConverter.GetBytes(UdwTakeID), 4);
            Put(BitConverter.GetBytes(UdwIntID), 4);
            return block;
        }
    }
}
