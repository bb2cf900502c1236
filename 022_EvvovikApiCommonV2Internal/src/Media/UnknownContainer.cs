/*
 * Returned for container types the factory cannot map; carries no data.
 */
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	internal class UnknownContainer : IMediaContainer { }
}
