/*
 * Builds a 16-bit grayscale slice through the volume along the scene's view rectangle and caches
 * it. GetImage maps the view rectangle into volume coordinates with the inverse of the volume's
 * current transform and samples a slice at the scene resolution. It can average that slice with
 * two neighbours one voxel step above and below, then lets FilterFunction work on the pixel
 * buffer. The inputs behind the last slice are stored so later calls return the cached image until
 * one of them changes or ForceProjectionImageGeneration is set.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.PostProcessing;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Quatato.Visualization
{
   /// <summary>
   /// This scene model displays a two-dimensional slice through the volume.
   /// </summary>
   public class SceneModelVolume2DSlice : SceneModelVolume2DImage<Scene2DSlice>
   {
      #region Fields

      /// <summary>
      /// Inputs of the last computed slice, compared in GetImage to decide whether the cached
      /// _volumeSlice can be returned.
      /// </summary>
      private Matrix3D _previousMatrix;
      private double _previousResolution;
      private OrientedRectangle _previousViewRectangle;
      private bool _previousAverageThreeSlices;
      private Image2DUShortCli _volumeSlice;
      private bool averageThreeSlices;

      #endregion Fields

      #region Constructor

      public SceneModelVolume2DSlice(SceneModelConfig<Scene2DSlice> config, VolumeScan volume, ITransferFuncLutProvider<uint> transferFunction) :
        base(config, volume, transferFunction)
      {
      }

      #endregion Constructor

      #region Properties

      /// <summary>
      /// Indicates whether we average 3 neighboring slices or not.
      /// </summary>
      public bool AverageThreeSlices
      {
         get { return this.averageThreeSlices; }
         set { this.averageThreeSlices = value; }
      }

      public override Scene SceneBase
      {
         get { return this.Scene; }
      }

      /// <summary>
      /// Axis-aligned rectangle of the same size as the view rectangle, centred on the origin and
      /// shifted by panning; e.g. U length 200, V length 100 and panning (10, 0) give P = (-90,
      /// -50, 0.5).
      /// </summary>
      public override OrientedRectangle RenderRectangle
      {
         get
         {
            OrientedRectangle finalViewRectangle = new OrientedRectangle();

            double uLength = this.Scene.ViewRectangle.U.Length;
            double vLength = this.Scene.ViewRectangle.V.Length;
            finalViewRectangle.P = new Point3D(-uLength / 2 + this.Scene.Panning.X, -vLength / 2 + this.Scene.Panning.Y, 0.5);  // note that the display is set to 0.5 pixels lower than the actual 0/0/0 coordinate
            finalViewRectangle.U = new Vector3D(uLength, 0, 0);
            finalViewRectangle.V = new Vector3D(0, vLength, 0);

            return finalViewRectangle;
         }
      }

      #endregion Properties

      #region Public methods

      /// <summary>
      /// This methods creates a slice that corresponds to the view rect that has been defined at points or axis
      /// change.
      /// </summary>
      public override Image2DUShortCli GetImage()
      {
         if (this.VolumeData == null)
         {
            return null;
         }

         // Inverting the volume transform turns view-rectangle points and vectors from scene space
         // into the volume's own coordinates.
         Matrix3D m = this.Volume.CurrentTransform.Matrix;
         m.Invert();
         bool averageSlices = this.AverageThreeSlices;

         // Any change in rectangle, resolution, inverse transform or averaging flag forces a new
         // slice.
         bool unchanged = _previousViewRectangle.U == this.Scene.ViewRectangle.U
            && _previousViewRectangle.V == this.Scene.ViewRectangle.V
            && _previousViewRectangle.P == this.Scene.ViewRectangle.P
            && _previousResolution.Equals(this.Scene.Resolution)
            && _previousMatrix == m
            && _previousAverageThreeSlices == averageSlices;

         if (unchanged && !ForceProjectionImageGeneration)
         {
            return _volumeSlice;
         }

         // Cleared here so one forced request causes exactly one regeneration.
         ForceProjectionImageGeneration = false;

         double res = this.Scene.Resolution;
         // The same resolution is used on both image axes.
         Vector targetResolution = new Vector(res, res);
         VolumeProcessingCLI processCLI = new VolumeProcessingCLI(this.VolumeData);

         OrientedRectangle viewRect = this.Scene.ViewRectangle;
         Point3D origin = m.Transform(viewRect.P);
         Vector3D uDirection = m.Transform(viewRect.U);
         Vector3D vDirection = m.Transform(viewRect.V);
         Image2DUShortCli image = processCLI.ComputeSlice(origin, uDirection, vDirection, targetResolution);

         if (averageSlices)
         {
            Vector3D normal = viewRect.Normal();
            Size3D voxelSize = this.Volume.VoxelSize;
            // The step to the neighbouring slices is the smallest voxel edge; voxels of 0.2 × 0.2
            // × 0.5 give a step of 0.2 along the view normal.
            double minVoxelSize = Math.Min(voxelSize.Z, Math.Min(voxelSize.Y, voxelSize.X));

            Point3D originAbove = m.Transform(viewRect.P + normal * minVoxelSize);
            Image2DUShortCli imageAbove = processCLI.ComputeSlice(originAbove, uDirection, vDirection, targetResolution);
            GCHandle handleAbove = GCHandle.Alloc(imageAbove);

            Point3D originBelow = m.Transform(viewRect.P - normal * minVoxelSize);
            Image2DUShortCli imageBelow = processCLI.ComputeSlice(originBelow, uDirection, vDirection, targetResolution);
            GCHandle handleBelow = GCHandle.Alloc(imageBelow);

            // Averaging runs only if all three handles are allocated; an exception is written to
            // the console and image is still used as the result.
            GCHandle handle = default(GCHandle);
            try
            {
               handle = GCHandle.Alloc(image);
               if (handle.IsAllocated && handleAbove.IsAllocated && handleBelow.IsAllocated)
               {
                  SliceUtils.ComputeAverage(image, imageAbove, imageBelow);
               }
               else
               {
                  Console.WriteLine("Unallocated handles encountered during averaging, skipping!");
               }
            }
            catch (Exception ex)
            {
               Console.WriteLine("Exception during averaging: " + ex);
            }
            finally
            {
               if (handle.IsAllocated)
               {
                  handle.Free();
               }
            }

            // Freed outside the try block, after the central image's handle.
            if (handleAbove.IsAllocated)
            {
               handleAbove.Free();
            }

            if (handleBelow.IsAllocated)
            {
               handleBelow.Free();
            }
         }

         if (FilterFunction != null)
         {
            // The filter receives the image's raw data pointer, stride and size as Gray16, plus
            // the volume's maximum gray value.
            QuatatoFilterData quatatoFilterData = new QuatatoFilterData(image.ImageDataPtr, (uint)Volume.DataProperties.MaxGrayValue, image.Stride, image.Width, image.Height, PixelFormats.Gray16);
            FilterFunction(quatatoFilterData);
         }

         // The inputs are saved only after a full computation, so the next call with the same
         // settings returns this image.
         _volumeSlice = image;
         _previousViewRectangle = viewRect;
         _previousResolution = res;
         _previousMatrix = m;
         _previousAverageThreeSlices = averageSlices;
         // Rendering is triggered only when a new slice is made, not on a cache hit.
         this.Scene.RenderScene();

         return _volumeSlice;
      }

      #endregion Public methods

      /// <summary>
      /// Activating the model adds a 2D image renderer for this model with priority 10000.
      /// </summary>
      protected override void OnActivate()
      {
         this.AddRenderer(new Renderer2DImage(new PriorityInfo(10000), this));
      }
   }
}
