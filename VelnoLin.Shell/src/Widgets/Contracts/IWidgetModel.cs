using System;
using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// A widget of a toolbar, working on a context (a media frame, a workspace, ...).
    /// </summary>
    public interface IWidgetModel
    {
        string Id { get; }

        WidgetCategoryModel Category { get; }

        /// <summary>
        /// The context types the widget works on.
        /// </summary>
        IEnumerable<Type> AcceptableContextTypes { get; }

        /// <summary>
        /// Drops the context and any state taken from it.
        /// </summary>
        void Reset();
    }

    /// <summary>
    /// A widget working on a context of type <typeparamref name="TContext"/>.
    /// </summary>
    public interface IWidgetModel<TContext> : IWidgetModel
    {
        TContext Context { get; set; }

        /// <summary>
        /// Whether the widget can work on the context.
        /// </summary>
        bool IsReadyForContext(TContext context);

        /// <summary>
        /// A new widget of the same kind, for another toolbar or context.
        /// </summary>
        IWidgetModel<TContext> Clone();
    }
}
