/*
 * Holds three integer gray-value settings with no checks on their values; construction sets the
 * maximum to 4095 and both bone values to 1600.
 */
using VelnoLin.Tools.Extensions;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    public class VolumeDataProperties
    {
        private int m_DefaultBoneGrayValue;
        private int m_BoneGrayValue;
        private int m_MaxGrayValue;

        public VolumeDataProperties()
        {
            MaxGrayValue = 4095;
            BoneGrayValue = 1600;
            // BoneGrayValue and DefaultBoneGrayValue are separate fields, so changing one leaves
            // the other unchanged.
            DefaultBoneGrayValue = 1600;
        }


        public int DefaultBoneGrayValue
        {
            get => m_DefaultBoneGrayValue;
            set
            {
                m_DefaultBoneGrayValue = value;
            }
        }

        public int BoneGrayValue
        {
            get => m_BoneGrayValue;
            set
            {
                m_BoneGrayValue = value;
            }
        }

        public int MaxGrayValue
        {
            get => m_MaxGrayValue;
            set { m_MaxGrayValue = value;
            }
        }
    }
}
