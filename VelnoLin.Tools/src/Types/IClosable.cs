using System.Collections.Generic;
using VelnoLin.Tools.ActionQuery;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// An object that can be asked whether it may close and is told when it closes.
    /// </summary>
    public interface IClosable
    {
        /// <summary>The objections against closing now; none means it may close.</summary>
        IEnumerable<QueryObjection> CanCloseQuery();

        /// <summary>Called before the object closes.</summary>
        void OnClosing();

        /// <summary>Called after the object has closed; releases subscriptions.</summary>
        void OnClosed();
    }
}
