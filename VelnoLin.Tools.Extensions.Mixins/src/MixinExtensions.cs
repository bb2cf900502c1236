using System;

namespace VelnoLin.Tools.Extensions.Mixins
{
    public static class MixinExtensions
    {
        /// <summary>
        /// The container holding the data attached to host.
        /// </summary>
        public static MixinContainer Mixin(this IMixinHost host)
        {
            if (host == null)
                throw new ArgumentNullException(nameof(host));

            return host.MixinContainer ?? throw new InvalidOperationException($"{host} has no mixin container.");
        }
    }
}
