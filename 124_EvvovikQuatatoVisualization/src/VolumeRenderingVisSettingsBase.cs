using System;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
	/// <summary>
	/// Helper class for managing common volume rendering scene data.
	/// </summary>
	public abstract class VolumeRenderingVisSettingsBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="volumeProperties">Some meta data of the volume that will be rendered.</param>
		protected VolumeRenderingVisSettingsBase(VolumeDataProperties volumeProperties)
		{
			// The transfer function model exists from construction, while both LUT providers stay
			// null until a rendering mode such as SetBoneRendering builds them.
			TFModelColor = new TFModelVolumeColorRendering(volumeProperties);
		}

		/// <summary>
		/// Provides the color-only-transfer function.
		/// </summary>
		public ITransferFuncLutProvider<UInt32> LutProviderColor { get; private set; }

		/// <summary>
		/// Provides the color-and-lighting transfer function.
		/// </summary>
		public ITransferFuncLutProvider<UInt32> LutProviderGradients { get; private set; }

		/// <summary>
		/// Model containing the transfer function pretty much defining the render output.
		/// </summary>
		public TFModelVolumeColorRendering TFModelColor { get; private set; }

		/// <summary>
		/// Forces a rebuild of the transfer function lut. This is an expensive operation.
		/// </summary>
		public abstract void InvalidateTransferFunction();

		/// <summary>
		/// Call this method to turn on bone rendering.
		/// </summary>
		public void SetBoneRendering()
		{
			// Bone-only mode shows bone and hides soft tissue.
			TFModelColor.BoneVisible = true;
			TFModelColor.SoftTissueVisible = false;

			// The LUT is rebuilt before Update and the subclass hook run, so both already see the
			// colour-only provider.
			SetColorOnlyTransferFunc();

			TFModelColor.Update();
			OnSetBoneRendering();
		}

		/// <summary>
		/// Call this method to turn on bone rendering with contours turned on. Contrary to usual the usual bone thresholds are set.
		/// </summary>
		public void SetBoneRenderingWithContours()
		{
			// Unlike SetBoneRendering, this leaves the transfer function model and LUTs untouched
			// and hands everything to the subclass.
			OnSetBoneRenderingWithContours();
		}

		/// <inheritdoc/>
		protected abstract void OnSetBoneRendering();

		/// <inheritdoc/>
		protected abstract void OnSetBoneRenderingWithContours();

		private void SetColorOnlyTransferFunc()
		{
			// Samples the transfer function at 256 points and packs each colour as a BGRA UInt32.
			LutProviderColor = TransferFuncLutProvider<UInt32>.Create(TFModelColor, new TransferFuncLutSampler(256), TransferFunctionMappers.ColorToUIntBGRA);
			// Clearing the lighting provider marks colour-only mode; callers must handle
			// LutProviderGradients being null.
			LutProviderGradients = null;
		}
	}
}
