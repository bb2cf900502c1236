/*
 * Renders a parallel projection of a volume onto the scene's projection plane, either on the
 * calling thread or as a chain of background tasks. CreateProjectionData snapshots the plane,
 * extent, slice count, box region and transfer settings. That snapshot then goes through three
 * stages: a float projection, a gamma and scale computation, and a gamma correction into a 16-bit
 * image with an optional filter. Resume stores the finished image together with the plane, extent
 * and thickness it was built for, and IsCachedImageCurrent compares these against the live scene.
 * A lock on the instance guards the pending-chain field and the image, so while a chain is pending
 * the asynchronous path returns the cached image and the synchronous path waits for it.
 */
using log4net;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Tasks;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.SceneModels;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelVolume2DParallelProjection : SceneModelVolume2DProjection<Scene2DSlice>
    {
        #region Fields (Member/Instance)

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(SceneModelVolume2DParallelProjection));
        /// <summary>
        /// Starts as a unit rectangle at the origin; it is replaced by the snapshot's rectangle
        /// when a chain starts and by the result's rectangle in Resume.
        /// </summary>
        private OrientedRectangle _renderRectangle;

        /// <summary>
        /// Slice count of the last stored result, compared with a tolerance in
        /// IsCachedImageCurrent.
        /// </summary>
        private double _previousThickness = default;

        /// <summary>
        /// Projection plane of the last stored result; a mismatch with the scene marks the cached
        /// image stale.
        /// </summary>
        private OrientedPlane _previousProjectionPlane = default;

        /// <summary>
        /// Scene extent of the last stored result; a mismatch with the scene marks the cached image
        /// stale.
        /// </summary>
        private SceneExtent _previousSceneExtent = default;

        /// <summary>
        /// Non-null while an asynchronous chain is pending; it is set and cleared only while
        /// holding the instance lock.
        /// </summary>
        private Task _finishRunningComputation;

        /// <summary>
        /// Replaced for every new chain, so cancellation reaches only the most recently started
        /// chain.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = null;

        #endregion Fields (Member/Instance)

        #region Constructors

        public SceneModelVolume2DParallelProjection(SceneModelConfig<Scene2DSlice> config, VolumeScan volume, ITransferFuncLutProvider<UInt32> transferFunction) : base(config, volume, transferFunction, 960, 1)
        {
            // Axial unit rectangle used as the render rectangle until a projection has been
            // computed.
            _renderRectangle = new OrientedRectangle
            {
                P = new Point3D(0, 0, 0),
                U = new Vector3D(1, 0, 0),
                V = new Vector3D(0, 1, 0)
            };
        }

        #endregion Constructors

        #region Properties (Property)

        public override OrientedRectangle RenderRectangle => _renderRectangle;

        public override Scene SceneBase => this.Scene;

        #endregion Properties (Property)

        #region Methods

        /// <summary>
        /// Stages scheduled with this token are canceled before they start; a stage that is already
        /// running checks the token only at its beginning.
        /// </summary>
        public void CancelAsynchronousRendering()
        {
            _cancellationTokenSource?.Cancel();
        }


        #endregion Methods

        #region Methods (Member/Instance)

        #region Methods (Member/Instance) : Helper

        /// <summary>
        /// Uses the smallest voxel edge on all three axes, e.g. voxel size (0.5, 0.5, 1.2) samples
        /// every 0.5 along U, V and W.
        /// </summary>
        private static void SetSampling(ref Evvovik.Quatato.Domain.ParallelProjection projection, Size3D voxelSize)
        {
            var sampleWithoutOversampling = Math.Min(voxelSize.Z, Math.Min(voxelSize.Y, voxelSize.X));
            projection.SamplingU = sampleWithoutOversampling;
            projection.SamplingV = sampleWithoutOversampling;
            projection.SamplingW = sampleWithoutOversampling;
        }

        /// <summary>
        /// Collects everything the background stages need into one object, so they work from the
        /// scene state at the time of the call rather than from later changes.
        /// </summary>
        private ParallelProjectionData CreateProjectionData()
        {
            var imageCopy = this.VolumeData;
            var sliceToWorld = Scene.ProjectionPlane.GetToWorldTransformation();

            var size = GetSizeOfIntersectingRectangle(Scene.ProjectionPlane);
            var roiRectangle = CreateRoiRectangle(size);

            var projection = BuildParallelProjection(sliceToWorld, roiRectangle, size);
            SetSampling(ref projection, this.Volume.VoxelSize);

            return new ParallelProjectionData(imageCopy, Scene.SceneExtent, Scene.ProjectionPlane,
                Scene.SliceCount, projection, roiRectangle, ProjectionTransferLut, FilterFunction);
        }

        /// <summary>
        /// Calculates the size of the intersecting rectangle between a slice and the 
        /// regionOfInterest
        /// </summary>
        private Size GetSizeOfIntersectingRectangle(OrientedPlane slice)
        {
            // Sentinels that the first intersection point overwrites; if the plane misses the
            // extent they are never used and the size is 0 by 0.
            var minX = double.MaxValue;
            var minY = double.MaxValue;
            var maxX = double.MinValue;
            var maxY = double.MinValue;
            var sceneExtent = Scene.SceneExtent;

            // Points where the scene extent meets the plane, moved by the region of interest's
            // current transform.
            var points = sceneExtent.GetIntersectionPointsWithPlane(slice).Select(Scene.RegionOfInterest.CurrentTransform.Matrix.Transform);
            // Inverting the plane's to-world matrix brings the points into the plane's own
            // coordinates, so their X and Y spread is the rectangle size.
            var invertToWorld = slice.GetToWorldTransformation();
            invertToWorld.Invert();
            var intersectionPoints = points.Select(invertToWorld.Transform).ToList();
            if (intersectionPoints.Any())
            {
                // calculate the size of the intersection rectangle
                foreach (var point in intersectionPoints)
                {
                    minX = Math.Min(minX, point.X);
                    minY = Math.Min(minY, point.Y);
                    maxX = Math.Max(maxX, point.X);
                    maxY = Math.Max(maxY, point.Y);
                }

                // Example: points with X from -30 to 50 and Y from -10 to 20 give a size of 80 by
                // 30.
                return new Size(maxX - minX, maxY - minY);
            }
            return new Size(0, 0);
        }

        /// <summary>
        /// Centres the rectangle on the plane origin: size 80 by 30 gives P (-40, -15, 0), U (80,
        /// 0, 0) and V (0, 30, 0).
        /// </summary>
        private static OrientedRectangle CreateRoiRectangle(Size size)
        {
            OrientedRectangle roiRectangle = new OrientedRectangle();
            roiRectangle.P = new Point3D(-size.Width / 2, -size.Height / 2, 0);
            roiRectangle.V = new Vector3D(0, size.Height, 0);
            roiRectangle.U = new Vector3D(size.Width, 0, 0);
            return roiRectangle;
        }

        private ParallelProjection BuildParallelProjection(Matrix3D toWorldMatrix, OrientedRectangle roiRectangle,
            Size size)
        {
            // Moves the origin back by half the slice count, so a box as deep as the slice count
            // is centred on the plane; 10 slices span W from -5 to 5.
            roiRectangle.P -= new Vector3D(0, 0, Scene.SliceCount / 2.0);
            var roiToWorld = roiRectangle.GetToWorldTransformation();
            // Append applies the slice-to-world matrix after the rectangle's own transform,
            // mapping box-local coordinates into world space.
            roiToWorld.Append(toWorldMatrix);
            var transformation = new Transformation
            { Matrix = roiToWorld };
            var boxRoi = new BoxRoi(new Rect3D(new Point3D(), new Size3D(size.Width, size.Height, Scene.SliceCount)),
                transformation);
            return new ParallelProjection(boxRoi);
        }

        /// <summary>
        /// Returns a zeroed tuple with a null image if cancellation was already requested, and
        /// throws if the image is missing or its native object is invalid. Otherwise the native
        /// routine derives a gamma and a scale against the full 16-bit range.
        /// </summary>
        private static (float gamma, float scale, Image2DFloatCli image)
            ComputeProjectionGamma(Image2DFloatCli image, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return (0, 0, null);
            }
            if (image == null || !image.IsNativeObjectValid())
            {
                throw new OwsInvalidValueException(() => image, image,
                    $"{nameof(ComputeProjectionGamma)}: The image data for projection is null!");
            }
            ImageProcessingCLI.ComputeProjectionFinalGamma(image, ushort.MaxValue,

                out float defaultGamma, out float requiredScale);
            return (defaultGamma, requiredScale, image);
        }
        /// <summary>
        /// Returns a null image with the axial rectangle if cancellation was already requested, and
        /// throws if the volume or the float image is invalid. The native correction is called with
        /// a gamma argument of 1 and the computed scale. The computed gamma is passed back as the
        /// adaptive gamma factor, which Resume stores.
        /// </summary>
        private static (Image2DUShortCli image, OrientedRectangle renderRectangle, double adaptiveGammaFactor)
            ApplyGammaCorrection(ParallelProjectionData projectionData, Image2DFloatCli image,
            float scale, float gamma, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return (null, OrientedRectangle.Axial, 0);
            }
            if (projectionData.VolumeData == null || !projectionData.VolumeData.IsNativeObjectValid())
            {
                throw new OwsInvalidValueException(() => projectionData.VolumeData, projectionData.VolumeData,
                    $"{nameof(ApplyGammaCorrection)}: The volume data for projection is null!");
            }
            if (image == null || !image.IsNativeObjectValid())
            {
                throw new OwsInvalidValueException(() => image, image,
                    $"{nameof(ApplyGammaCorrection)}: The image data for gamma correction is null!");
            }

            var result = ImageProcessingCLI.ApplyGammaCorrection(image, 1f, scale, ushort.MaxValue);
            // The filter works in place on the result's pixel buffer, described as 16-bit grey
            // with the result's stride and size, so its changes appear in the returned image.
            if (projectionData.FilterFunction != null)
            {
                var filterData = new QuatatoFilterData(result.ImageDataPtr, ushort.MaxValue, result.Stride, result.Width,
                    result.Height, System.Windows.Media.PixelFormats.Gray16);
                projectionData.FilterFunction.Invoke(filterData);
            }
            return (result, projectionData.RenderRectangle, gamma);
        }
        /// <summary>
        /// Runs the three stages one after another on the calling thread, with no cancellation.
        /// </summary>
        private static (Image2DUShortCli image, OrientedRectangle renderRectangle, double adaptiveGammaFactor)
            ComputeProjection(object projectionData)
        {
            var projection = ComputeFloatProjection((ParallelProjectionData)projectionData, CancellationToken.None);
            var gammaData = ComputeProjectionGamma(projection, CancellationToken.None);
            return ApplyGammaCorrection((ParallelProjectionData)projectionData, projection, gammaData.scale, gammaData.gamma, CancellationToken.None);
        }

        internal override Image2DUShortCli AsynchronousProjectionImageGeneration()
        {
            // Stays false until a chain has completed and the scene has been re-rendered,
            // including when the cached image is returned below.
            ImageCalculationCompleted = false;

            Task runningComputation;
            Image2DUShortCli cachedImage;
            // Reads the pending chain and the current image together under the lock, so the
            // returned image matches the observed state.
            lock (this)
            {
                runningComputation = _finishRunningComputation;
                cachedImage = this.Image;
            }

            // Only one chain runs at a time; repeated calls while one is pending just return the
            // last image.
            if (runningComputation != null)
            {
                Logger.Debug("GetImage called while computation running, returning cached image");
                return cachedImage;
            }

            Image2DUShortCli image;
            lock (this)
            {
                var taskData = CreateProjectionData();
                // A fresh token source for this chain; the source of a previous chain is no longer
                // reachable for cancellation.
                var cancellationToken = (_cancellationTokenSource = new CancellationTokenSource()).Token;
                // The float projection runs on a below-normal-priority scheduler and refuses
                // attached child tasks.
                var computeFloatTask = Task.Factory.StartNew(() =>
                        ComputeFloatProjection(taskData, cancellationToken),
                    cancellationToken,
                    TaskCreationOptions.DenyChildAttach,
                    CustomTaskSchedulers.BelowNormalPriorityScheduler);
                // These continuations only log; they have no effect on the rest of the chain.
                computeFloatTask.ContinueWith(OnComputeFloatProjectionTaskCanceled, TaskContinuationOptions.OnlyOnCanceled);
                computeFloatTask.ContinueWith(OnComputeFloatProjectionTaskFaulted, TaskContinuationOptions.OnlyOnFaulted);
                VolumeAccessTasks.Instance.AddTask(computeFloatTask);

                // OnlyOnRanToCompletion means a canceled or faulted first stage cancels this stage
                // as well, and its own canceled handler then logs too. A fault in the float
                // projection is therefore logged once as a fault and twice as a cancellation.
                var computeValueRangeTask = computeFloatTask.ContinueWith((previousTask) =>
                    {
                        return ComputeProjectionGamma(previousTask.Result, cancellationToken);
                    },
                    cancellationToken,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.Default);
                computeValueRangeTask.ContinueWith(OnComputeProjectionGammaTaskCanceled, TaskContinuationOptions.OnlyOnCanceled);
                computeValueRangeTask.ContinueWith(OnComputeProjectionGammaTaskFaulted, TaskContinuationOptions.OnlyOnFaulted);
                VolumeAccessTasks.Instance.AddTask(computeValueRangeTask);
                var shiftAndScaleTask = computeValueRangeTask.ContinueWith((previousTask) =>
                    {
                        var result = previousTask.Result;
                        var defaultGamma = result.gamma;
                        var requiredScale = result.scale;
                        var gammaImage = result.image;
                        return ApplyGammaCorrection(taskData, gammaImage, requiredScale,
                            defaultGamma, cancellationToken);
                    },
                    cancellationToken,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.Default);
                shiftAndScaleTask.ContinueWith(OnApplyGammaCorrectionTaskCanceled, TaskContinuationOptions.OnlyOnCanceled);
                shiftAndScaleTask.ContinueWith(OnApplyGammaCorrectionTaskFaulted, TaskContinuationOptions.OnlyOnFaulted);
                VolumeAccessTasks.Instance.AddTask(shiftAndScaleTask);
                // Registered with no token and no continuation options, so it runs however the
                // gamma correction stage ends. Its lock waits until this block releases the lock,
                // so the field cannot be cleared before it has been assigned here.
                _finishRunningComputation = shiftAndScaleTask.ContinueWith((previousTask) =>
                    {
                        var completed = previousTask.Status == TaskStatus.RanToCompletion;
                        lock (this)
                        {
                            if (completed)
                            {
                                Resume(taskData, previousTask.Result);
                            }
                            // The field is reset whether the chain completed, was canceled or
                            // faulted, so a later call can start a new chain.
                            _finishRunningComputation = null;
                        }
                        if (completed)
                        {
                            // Rendering happens outside the lock, after the new image and
                            // rectangle are stored.
                            this.Scene.RenderScene();
                            ImageCalculationCompleted = true;
                        }
                    },
                    CancellationToken.None,
                    TaskContinuationOptions.None,
                    TaskScheduler.Default);

                // The render rectangle switches to the snapshot's rectangle at once, while the
                // returned image is still the one stored before this chain.
                _renderRectangle = taskData.RenderRectangle;
                image = this.Image;
            }

            return image;
        }

        /// <summary>
        /// Cancellations log only the stage name. Faults also log the stack trace of each inner
        /// exception, unless the exception is null.
        /// </summary>
        private void OnTaskCanceledOrFaulted(bool canceled, AggregateException aggregateException,
            string callingFunctionName)
        {
            if (canceled)
            {
                Logger.Warn("Task canceled during execution of: " + callingFunctionName);
                return;
            }

            Logger.Warn("There was an error during the execution of a task in function: " + callingFunctionName + "!");

            if (aggregateException is null)
            {
                return;
            }

            foreach (var exception in aggregateException.InnerExceptions)
            {
                Logger.Error(exception.StackTrace);
            }
        }

        /// <summary>
        /// Waits for a pending chain first, so that chain's Resume cannot overwrite the freshly
        /// computed image afterwards.
        /// </summary>
        internal override Image2DUShortCli SynchronousProjectionImageGeneration()
        {
            Task finishRunningComputation;
            lock (this)
            {
                finishRunningComputation = _finishRunningComputation;
            }

            if (finishRunningComputation != null)
            {
                Logger.Debug("GetImage: ForceSynchronousUpdate while computation running, awaiting completion.");
                finishRunningComputation.Wait();
                Logger.Debug("GetImage: Computation completed, continuing forced synchronous update.");
            }

            // Clears the request for a synchronous update before computing, so the request is
            // honoured once.
            ForceSynchronousProjectionImageGeneration = false;
            var taskData = CreateProjectionData();
            var result = ComputeProjection(taskData);

            Resume(taskData, result);

            return this.Image;
        }

        /// <summary>
        /// The image counts as current only if one exists and the plane, extent and slice count all
        /// match the inputs recorded by the last Resume. The slice count is compared as a float
        /// with a tolerance.
        /// </summary>
        internal override bool IsCachedImageCurrent()
        {
            var projectionPlane = Scene.ProjectionPlane;
            var sceneExtent = Scene.SceneExtent;

            if (this.Image == null ||
                !projectionPlane.Equals(_previousProjectionPlane) ||
                !((float)Scene.SliceCount).AlmostEqual(_previousThickness) ||
                !sceneExtent.Equals(_previousSceneExtent))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records the inputs together with the result; IsCachedImageCurrent relies on these values
        /// to tell whether the scene has changed since.
        /// </summary>
        private void Resume(ParallelProjectionData projectionData,
            (Image2DUShortCli image, OrientedRectangle renderRectangle, double adaptiveGammaFactor) result)
        {
            _previousThickness = projectionData.Thickness;

            _previousSceneExtent = projectionData.Extent;

            _previousProjectionPlane = projectionData.SlicePlane;

            this.Image = result.image;

            _renderRectangle = result.renderRectangle;

            CurrentAdaptiveGammaFactor = result.adaptiveGammaFactor;
        }
        
        /// <summary>
        /// This and the following handlers forward a stage's outcome to OnTaskCanceledOrFaulted,
        /// with the stage name for the log message.
        /// </summary>
        private void OnComputeFloatProjectionTaskCanceled(Task<Image2DFloatCli> previousTask)
        {
            OnTaskCanceledOrFaulted(true, previousTask.Exception, nameof(ComputeFloatProjection));
        }

        private void OnComputeFloatProjectionTaskFaulted(Task<Image2DFloatCli> previousTask)
        {
            OnTaskCanceledOrFaulted(false, previousTask.Exception, nameof(ComputeFloatProjection));
        }

        private void OnComputeProjectionGammaTaskCanceled(Task<(float gamma, float scale, Image2DFloatCli image)> previousTask)
        {
            OnTaskCanceledOrFaulted(true, previousTask.Exception, nameof(ComputeProjectionGamma));
        }

        private void OnComputeProjectionGammaTaskFaulted(Task<(float gamma, float scale, Image2DFloatCli image)> previousTask)
        {
            OnTaskCanceledOrFaulted(false, previousTask.Exception, nameof(ComputeProjectionGamma));
        }

        private void OnApplyGammaCorrectionTaskCanceled(Task<(Image2DUShortCli image, OrientedRectangle renderRectangle, double adaptiveGammaFactor)> previousTask)
        {
            OnTaskCanceledOrFaulted(true, previousTask.Exception, nameof(ApplyGammaCorrection));
        }

        private void OnApplyGammaCorrectionTaskFaulted(Task<(Image2DUShortCli image, OrientedRectangle renderRectangle, double adaptiveGammaFactor)> previousTask)
        {
            OnTaskCanceledOrFaulted(false, previousTask.Exception, nameof(ApplyGammaCorrection));
        }

        #endregion
        #endregion Methods (Member/Instance)
    }
}
