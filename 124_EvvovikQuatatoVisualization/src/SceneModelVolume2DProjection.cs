/*
 * Base class for scene models that render a 2D projection image of a volume scan. The constructor
 * builds a 65536-entry projection lookup table from the volume's maximum gray value, a cutoff and
 * a gamma. GetImage returns the cached image when it is current and no regeneration is forced.
 * Otherwise it hands off to the subclass's synchronous or asynchronous generator. OnActivate
 * registers the image renderer and, by default, requests the first image straight away.
 */
namespace Evvovik.Quatato.Visualization
{
	using VelnoLin.Tools.CppCliLib;
	using Evvovik.Quatato.Domain;
	using Evvovik.Quatato.Utilities;

    public abstract class SceneModelVolume2DProjection<TScene> : SceneModelVolume2DImage<TScene> where TScene : Scene
	{
		private readonly object _getImageLock = new object();

		private bool _computeOnActivate;
		private double _currentAdaptiveGammaFactor;
		private double[] _projectionTransferLut;

		public abstract override OrientedRectangle RenderRectangle { get; }

		#region Implement in children

		internal abstract Image2DUShortCli AsynchronousProjectionImageGeneration();

		internal abstract Image2DUShortCli SynchronousProjectionImageGeneration();

		internal abstract bool IsCachedImageCurrent();

		#endregion

		protected SceneModelVolume2DProjection(SceneModelConfig<TScene> config, VolumeScan volume, ITransferFuncLutProvider<uint> transferFunction, double relativeProjectionLutLowerCutoff, double projectionLutGamma) :
			base(config, volume, transferFunction)
		{
			ComputeOnActivate = true;

			var tf = CreateTransferFunction(volume.DataProperties, relativeProjectionLutLowerCutoff, projectionLutGamma);
			// There is one sample per 16-bit gray value, and each sample is kept unchanged as the
			// table entry.
			ProjectionTransferLut = TransferFuncLutProvider<double>.Create(
				tf,
				new TransferFuncLutSampler(65536),
				sample => sample).Lut;
		}

		public bool ComputeOnActivate
		{
			get { return _computeOnActivate; }
			set
			{
				_computeOnActivate = value;
			}
		}

		public double CurrentAdaptiveGammaFactor
		{
			get { return _currentAdaptiveGammaFactor; }
			protected set
			{
				_currentAdaptiveGammaFactor = value;
			}
		}

		internal double[] ProjectionTransferLut
		{
			get { return _projectionTransferLut; }
			set
			{
				_projectionTransferLut = value;
			}
		}

		public override Image2DUShortCli GetImage()
		{
			// The outer lock makes concurrent GetImage calls run one at a time.
			lock (_getImageLock)
			{
				// With no volume data or a zero-sized framebuffer, no image is produced and the
				// force flag stays untouched.
				if (VolumeData == null
					|| Scene.RenderDevice.FramebufferDimension.X == 0
					|| Scene.RenderDevice.FramebufferDimension.Y == 0
					)
					return null;

				// The force flag is read and cleared inside one locked block, so one call consumes
				// it.
				lock (this)
				{
					if (!ForceProjectionImageGeneration && IsCachedImageCurrent())
						return Image;

					ForceProjectionImageGeneration = false;
				}

				// The force-synchronous flag picks the generation path. It is not reset here.
				if (ForceSynchronousProjectionImageGeneration)
					return SynchronousProjectionImageGeneration();

				return AsynchronousProjectionImageGeneration();
			}
		}

		protected override void OnActivate()
		{
			AddRenderer(new Renderer2DImage(Priorities.Renderers[GetType()], this));

			// ComputeOnActivate is set true in the constructor. When it is false, activation only
			// registers the renderer.
			if (ComputeOnActivate)
				GetImage();
		}

		/// <summary>
		/// Creation of rendered transfer function
		/// </summary>
		private static TFModelProjectionGamma CreateTransferFunction(VolumeDataProperties dataProperties, double relativeProjectionLutLowerCutoff, double projectionLutGamma)
		{
			// Both inputs become fractions of the 16-bit range. For example, a cutoff of 6553.6
			// gives 0.1, and a maximum gray value of 32768 gives 0.5.
			var lowerCutoff = relativeProjectionLutLowerCutoff / 65536.0;
			var maxGrayValueRatio = dataProperties.MaxGrayValue / 65536.0;

			var tf = new TFModelProjectionGamma(lowerCutoff, maxGrayValueRatio, projectionLutGamma);
			// Update runs here, before the constructor samples the function into the lookup table.
			tf.Update();

			return tf;
		}
	}
}
