using System;
using System.Collections.Generic;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// Extended widget order rule supporting search for various ordered widgets (to get an overview about orders or widget order manipulation)
    /// Only this interface supports entry searches for all widgets
    /// </summary>
    public interface ISidexisWidgetOrderRule : IWidgetOrderRule
    {
        /// <summary>
        /// Returns list of order hints supporting to manipulate explicit widget entries
        /// Entry elements: Key: element widget id, Value: current widget element order id 
        /// </summary>
        /// <returns>Enumerable tuple of widget id and order id</returns>
        IEnumerable<Tuple<string, int>> GetOrderHints();

        /// <summary>
        /// Adds order hint of widget with provided element widget id and desired order hint
        /// </summary>
        /// <param name="id">instance id of widget to be manipulated</param>
        /// <param name="orderHint">new order id of widget</param>
        /// <returns>Effective internal ordering id set to the widget</returns>
        /// <remarks>Orders are auto incremented to next free id if already used</remarks>
        int AddOrderHint(string id, int orderHint);
    }
}
