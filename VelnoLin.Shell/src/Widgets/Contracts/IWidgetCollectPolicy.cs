using System;
using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Decides when a toolbar's widgets are collected anew and reports them through the callback
    /// (the widgets, and whether the toolbar is to be cleared first).
    /// </summary>
    public interface IWidgetCollectPolicy
    {
        Action<IEnumerable<IWidgetModel>, bool> UpdateWidgetRequiredCallback { get; set; }
    }
}
