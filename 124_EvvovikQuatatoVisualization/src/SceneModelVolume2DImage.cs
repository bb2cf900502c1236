/*
 * Abstract base for 2D scene models that show an image derived from a volume scan. It keeps the
 * volume and the transfer function supplied at construction, and fetches voxel data from the
 * volume's supplier on request. Subclasses provide the image through GetImage, the scene, and the
 * render rectangle. They also set ImageCalculationCompleted and may keep their result in the
 * protected Image field.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Abstract class implements a SceneModel that visualizes an image created from a volume dataset.     
    /// </summary>
    public abstract class SceneModelVolume2DImage<TScene> : SceneModel2D<TScene>, ISceneModelOrientedImageFromProjection, ISceneModelOrientedImage<Image2DUShortCli> where TScene : Scene
    {
        #region member
        private readonly VolumeScan _volume;
        /// <summary>
        /// Not assigned in this class; it stays null until a subclass sets it.
        /// </summary>
        protected Image2DUShortCli Image;
        /// <summary>
        /// False by default; only subclasses can set it, through the protected setter.
        /// </summary>
        bool _imageCalculationCompleted;
        private readonly ITransferFuncLutProvider<UInt32> _transferFunction;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Constructor
        /// </summary>
        protected SceneModelVolume2DImage(SceneModelConfig<TScene> config, VolumeScan volume, ITransferFuncLutProvider<UInt32> transferFunction) : base(config)
        {
            // Neither argument is checked for null; both are stored as given.
            this._volume = volume;
            this._transferFunction = transferFunction;
        }
        #endregion

        public abstract Scene SceneBase { get; }
        public abstract OrientedRectangle RenderRectangle { get; }

        #region ISceneModelOrientedImageFromCameraPerspective
        /// <summary>
        /// Provides the cambered image
        /// </summary>
        /// <returns>Cambered image</returns>
        public abstract Image2DUShortCli GetImage();

        public VolumeScan Volume
        {
            get { return _volume; }
        }

        /// <summary>
        /// True: calculation of image is completed
        /// </summary>
        public bool ImageCalculationCompleted
        {
            get { return _imageCalculationCompleted; }
            protected set
            {
                _imageCalculationCompleted = value;
            }
        }

        public SliceImage3DUShortCli VolumeData
        {
            get
            {
                // Asks the supplier on every access; nothing is cached in this class.
                return Volume.VolumeSupplier.GetVolume();
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Color transfer function for huge volume
        /// </summary>
        public ITransferFuncLutProvider<UInt32> TransferFunction
        {
            // Returns the instance given to the constructor, unchanged.
            get { return _transferFunction; }
        }
        #endregion
    }
}
