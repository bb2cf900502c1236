using System.Collections.Generic;

namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    /// Constructor and names under which the other model pieces use the tree.
    /// </summary>
    public sealed partial class TreeNode<T>
    {
        /// <summary>Creates a node that carries <paramref name="data"/>.</summary>
        public TreeNode(T data)
            : this()
        {
            Data = data;
        }

        /// <summary>The data of the node (see <see cref="Data"/>).</summary>
        public T Value => Data;

        /// <summary>The direct children of the node.</summary>
        public IReadOnlyList<TreeNode<T>> GetChildNodes()
        {
            return Children;
        }
    }
}
