using System;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// The mesh selection modes
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// Whether one mesh or several can be selected at once.
        /// </summary>
        Single,
        Multiple
    }
}
