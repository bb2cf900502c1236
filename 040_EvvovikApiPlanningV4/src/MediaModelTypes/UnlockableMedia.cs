/*
 * Base for media that accept an unlock callback; because the member is internal abstract,
 * implementations stay inside this assembly.
 */
using System;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public abstract class UnlockableMedia 
    {
        internal abstract void EnableUnlockMedia(Action unlock);
    }
}
