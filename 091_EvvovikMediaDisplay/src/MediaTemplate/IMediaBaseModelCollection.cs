/*
 * Minimal contract for a collection that media frame models are added to one at a time.
 */
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.MediaDisplay.MediaTemplate
{
	internal interface IMediaBaseModelCollection
	{
		void Add(IMediaFrameModel mediaFrameModel);
	}
}
