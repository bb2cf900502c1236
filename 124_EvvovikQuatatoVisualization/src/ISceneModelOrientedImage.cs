/*
 * Three contracts for an oriented image placed in a scene. The generic base supplies the scene, a
 * uint LUT transfer function and the oriented rectangle the image is rendered into. The bitmap
 * variant adds brightness, contrast, gamma, inversion and pseudo-color settings, along with
 * magnification, minification and mip filters. It also has a ushort LUT, raster texture info, a
 * texture fill callback and a refresh flag. The projection variant returns its image directly.
 */
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using System;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization
{
    public interface ISceneModelOrientedImageFromBitmap : ISceneModelOrientedImage<BitmapSource>
    {
        double BrightnessShift { get; set; }

        double ContrastFactor { get; set; }

        double Gamma { get; set; }

        bool ApplyInversion { get; set; }

        bool ApplyPseudoColors { get; set; }

        TextureFilterType MagFilter { get; set; }

        TextureFilterType MinFilter { get; set; }

        TextureFilterType MipFilter { get; set; }

        RasterImageHeader TextureInfo { get; }

        Action<TextureHandle> TextureFillAction { get; }

        bool TextureRefreshNeeded { get; }

        ushort[] LUT { get; set; }
    }

    public interface ISceneModelOrientedImageFromProjection : ISceneModelOrientedImage<Image2DUShortCli>
    {
        Image2DUShortCli GetImage();
    }

    public interface ISceneModelOrientedImage<out TImage> where TImage : class
    {
        Scene SceneBase { get; }

        ITransferFuncLutProvider<uint> TransferFunction { get; }

        OrientedRectangle RenderRectangle { get; }
    }
}
