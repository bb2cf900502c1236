using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Chooses the workspace media are opened in: among the open workspaces (current first) and the
    /// workspace catalog, the first that accepts the media.
    /// </summary>
    public abstract class MediaWorkspaceSelectionStrategyBase : IMediaWorkspaceSelectionStrategy
    {
        /// <summary>
        /// Whether an open workspace that accepts the media is taken before the catalog is asked.
        /// </summary>
        protected abstract bool PrefersOpenWorkspaces { get; }

        /// <summary>
        /// The workspace to open the media in, or null when none accepts them.
        /// </summary>
        /// <param name="openWorkspaces">The open workspaces, the current one first.</param>
        /// <param name="openWorkspaceAccepts">Whether an open workspace takes the media.</param>
        /// <param name="catalog">The prototypes new workspaces are made from, in catalog order.</param>
        /// <param name="prototypeAccepts">Whether a prototype takes the media.</param>
        public IMediaWorkspaceModel SelectWorkspace(IEnumerable<IMediaWorkspaceModel> openWorkspaces, Func<IMediaWorkspaceModel, bool> openWorkspaceAccepts,
                                                    IEnumerable<IMediaWorkspacePrototype> catalog, Func<IMediaWorkspacePrototype, bool> prototypeAccepts)
        {
            return SelectWorkspace(openWorkspaces, openWorkspaceAccepts, catalog, prototypeAccepts, prototype => prototype.GetInstance());
        }

        /// <summary>
        /// The rule of <see cref="SelectWorkspace(IEnumerable{IMediaWorkspaceModel}, Func{IMediaWorkspaceModel, bool}, IEnumerable{IMediaWorkspacePrototype}, Func{IMediaWorkspacePrototype, bool})"/>
        /// for any kind of workspace: the first accepting open workspace (when open workspaces are
        /// preferred), else a workspace made from the first accepting prototype, else null.
        /// </summary>
        public TWorkspace SelectWorkspace<TWorkspace, TPrototype>(IEnumerable<TWorkspace> openWorkspaces, Func<TWorkspace, bool> openWorkspaceAccepts,
                                                                  IEnumerable<TPrototype> catalog, Func<TPrototype, bool> prototypeAccepts,
                                                                  Func<TPrototype, TWorkspace> createWorkspace)
            where TWorkspace : class
            where TPrototype : class
        {
            if (openWorkspaceAccepts == null) throw new ArgumentNullException(nameof(openWorkspaceAccepts));
            if (prototypeAccepts == null) throw new ArgumentNullException(nameof(prototypeAccepts));
            if (createWorkspace == null) throw new ArgumentNullException(nameof(createWorkspace));

            if (PrefersOpenWorkspaces)
            {
                var openTarget = (openWorkspaces ?? Enumerable.Empty<TWorkspace>()).FirstOrDefault(workspace => workspace != null && openWorkspaceAccepts(workspace));
                if (openTarget != null)
                {
                    return openTarget;
                }
            }

            var prototype = (catalog ?? Enumerable.Empty<TPrototype>()).FirstOrDefault(candidate => candidate != null && prototypeAccepts(candidate));
            return prototype == null ? null : createWorkspace(prototype);
        }
    }

    /// <summary>
    /// Shows the media in an open workspace that takes them; only when none does, a workspace of the
    /// catalog is opened.
    /// </summary>
    public interface IOpenThenCatalogMediaWorkspaceSelectionStrategy : IMediaWorkspaceSelectionStrategy
    {
    }

    /// <summary>
    /// Always opens a workspace of the catalog for the media.
    /// </summary>
    public interface ICatalogMediaWorkspaceSelectionStrategy : IMediaWorkspaceSelectionStrategy
    {
    }

    public sealed class OpenThenCatalogMediaWorkspaceSelectionStrategy : MediaWorkspaceSelectionStrategyBase, IOpenThenCatalogMediaWorkspaceSelectionStrategy
    {
        protected override bool PrefersOpenWorkspaces => true;
    }

    public sealed class CatalogMediaWorkspaceSelectionStrategy : MediaWorkspaceSelectionStrategyBase, ICatalogMediaWorkspaceSelectionStrategy
    {
        protected override bool PrefersOpenWorkspaces => false;
    }

    /// <summary>
    /// The selection strategies the application offers.
    /// </summary>
    public sealed class MediaWorkspaceSelectionStrategies : IMediaWorkspaceSelectionStrategies
    {
        public MediaWorkspaceSelectionStrategies(IOpenThenCatalogMediaWorkspaceSelectionStrategy openThenCatalog, ICatalogMediaWorkspaceSelectionStrategy catalog)
        {
            OpenThenCatalog = openThenCatalog ?? throw new ArgumentNullException(nameof(openThenCatalog));
            Catalog = catalog ?? throw new ArgumentNullException(nameof(catalog));
        }

        public IMediaWorkspaceSelectionStrategy OpenThenCatalog { get; }

        public IMediaWorkspaceSelectionStrategy Catalog { get; }
    }
}
