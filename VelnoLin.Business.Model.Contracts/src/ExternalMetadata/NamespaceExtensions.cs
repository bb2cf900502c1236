using System;
using VelnoLin.Tools;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>Typed forms of the <see cref="INamespace"/> calls: the target and metadata types come from the type arguments.</summary>
    public static class NamespaceExtensions
    {
        /// <summary>Loads the metadata of type <typeparamref name="TMetadata"/> stored for the target; as <see cref="INamespace.LoadMetadataFor"/>.</summary>
        public static TMetadata LoadMetadataFor<TTarget, TMetadata>(this INamespace ns, Guid targetGuid)
        {
            return (TMetadata)ns.LoadMetadataFor(targetGuid, typeof(TTarget), typeof(TMetadata));
        }

        /// <summary>Like <see cref="LoadMetadataFor{TTarget, TMetadata}"/>, but gives default when nothing (of that type) is stored.</summary>
        public static TMetadata TryLoadMetadataFor<TTarget, TMetadata>(this INamespace ns, Guid targetGuid)
        {
            return ns.TryLoadMetadataFor(targetGuid, typeof(TTarget), typeof(TMetadata)) is TMetadata metadata ? metadata : default;
        }

        /// <summary>As <see cref="LoadMetadataFor{TTarget, TMetadata}(INamespace, Guid)"/> for the target's Guid.</summary>
        public static TMetadata LoadMetadataFor<TTarget, TMetadata>(this INamespace ns, TTarget target) where TTarget : IIdentifyable
        {
            return ns.LoadMetadataFor<TTarget, TMetadata>(target.Guid);
        }

        /// <summary>As <see cref="TryLoadMetadataFor{TTarget, TMetadata}(INamespace, Guid)"/> for the target's Guid.</summary>
        public static TMetadata TryLoadMetadataFor<TTarget, TMetadata>(this INamespace ns, TTarget target) where TTarget : IIdentifyable
        {
            return ns.TryLoadMetadataFor<TTarget, TMetadata>(target.Guid);
        }

        /// <summary>Stores <paramref name="metadata"/> for <paramref name="target"/> (by its Guid, under the type <typeparamref name="TTarget"/>).</summary>
        public static void StoreMetadataFor<TTarget, TMetadata>(this INamespace ns, TTarget target, TMetadata metadata) where TTarget : IIdentifyable
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            ns.StoreMetadataFor(metadata, typeof(TTarget), target.Guid);
        }
    }
}
