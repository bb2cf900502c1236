// Stands in for the native half of Texture3DDX, which the C++/CLI renderer implements over
// Direct3D 9 (creating a volume texture on the device and uploading the voxels). There is no
// Direct3D device here: the upload overloads log that nothing was uploaded and leave Texture null,
// and Release drops the (never created) texture.
using VelnoLin.Tools.CppLib;

namespace Evvovik.Quatato.Visualization.DX
{
    public partial class Texture3DDX
    {
        private unsafe void SetData(SliceImage3DUShort* volume)
        {
            NotUploaded();
        }

        private unsafe void SetData(SliceImage3DUChar* volume)
        {
            NotUploaded();
        }

        private unsafe void SetData(SliceImage3DUChar* volume, SliceImage3DUInt* gradientVolume)
        {
            NotUploaded();
        }

        private unsafe void SetData(SliceImage3DUChar* volume, SliceImage3DUInt* gradientVolume, int bricks, int* paddedSize)
        {
            NotUploaded();
        }

        private unsafe void SetData(SliceImage3DUChar* volume, SliceImage3DUInt* gradientVolume, int bricksPerAxis, int slicesCount, int* paddedSize)
        {
            NotUploaded();
        }

        private unsafe void Release()
        {
            m_pTexture = null;
            m_width = 0;
            m_height = 0;
            m_depth = 0;
            m_Bricks.Clear();
            m_BrickSliceOrientations.Clear();
            m_BrickXIndices.Clear();
            m_BrickYIndices.Clear();
            m_BrickZIndices.Clear();
        }

        private void NotUploaded()
        {
            s_Logger.Warn("No Direct3D device: volume data was not uploaded to a texture.");
        }
    }
}
