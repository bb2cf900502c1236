// Copy of part 091's TreeNode (Evvovik.MediaDisplay.Model), the tree the light desk model keeps its
// frames, placeholders and viewsets in; 091 builds on this assembly and cannot be referenced from it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Represents a tree node object.
    /// </summary>
    /// <typeparam name="T">the object type that is managed by the tree node</typeparam>
    public sealed class TreeNode<T>
    {
        private readonly List<TreeNode<T>> _children;

        /// <summary>
        /// Initializes a new instance of the <see cref="Evvovik.Business.MediaDisplay.TreeNode{T}"/> class.
        /// </summary>
        public TreeNode()
        {
            // Children start empty, so a new node is both a root and a leaf until Add or Parent
            // links are made.
            _children = new List<TreeNode<T>>();
        }

        /// <summary>
        /// Gets the parent node.
        /// </summary>
        /// <value>the parent node, if it is not root node otherwise null</value>
        public TreeNode<T> Parent { get; private set; }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>the children nodes</value>
        public IReadOnlyList<TreeNode<T>> Children
        {
            // Exposes the live list as read-only; callers see later Add and Remove changes but can
            // only alter the list through this node's methods.
            get { return _children; }
        }

        /// <summary>
        /// Gets a value indicating whether this node is root node.
        /// </summary>
        /// <value><c>true</c> if this node is root node; otherwise, <c>false</c></value>
        public bool IsRoot
        {
            get { return Parent == null; }
        }

        /// <summary>
        /// Gets or sets the data of the node.
        /// </summary>
        /// <value>the data of the node</value>
        public T Data { get; set; }

        #region Static methods
        /// <summary>
        /// Traverses the specified node and performs an action recursively.
        /// </summary>
        /// <typeparam name="TInput">an input type parameter</typeparam>
        /// <typeparam name="TOutput">an output type parameter</typeparam>
        /// <param name="action">the action to perform</param>
        /// <param name="node">the node to traverse</param>
        /// <param name="input">the input</param>
        /// <param name="output">the output</param>
        public static void Traverse<TInput, TOutput>(Action<TreeNode<T>, TInput, TOutput> action, TreeNode<T> node, TInput input, TOutput output)
        {
            // Pre-order: the action runs on a node before any of its children, so parents are
            // always visited first. Recursion depth equals tree depth.
            action(node, input, output);
            // Changing this node's children from inside the action throws, because the list is
            // being enumerated.
            foreach (TreeNode<T> child in node.Children)
            {
                Traverse(action, child, input, output);
            }
        }

        /// <summary>
        /// Traverses the specified node and performs an action recursively.
        /// </summary>
        /// <param name="action">the action to perform</param>
        /// <param name="node">the node to traverse</param>
        public static void Traverse(Action<TreeNode<T>> action, TreeNode<T> node)
        {
            action(node);
            foreach (TreeNode<T> child in node.Children)
            {
                Traverse(action, child);
            }
        }
        #endregion

        /// <summary>
        /// Gets the root node of this node.
        /// </summary>
        /// <returns>the root node</returns>
        public TreeNode<T> GetRoot()
        {
            // Recursive walk up; depth of the call chain equals the node's depth.
            return !IsRoot ? Parent.GetRoot() : this;
        }

        /// <summary>
        /// Adds the specified node as a child.
        /// </summary>
        /// <param name="node">the node to add</param>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c></returns>
        public bool Add(TreeNode<T> node)
        {
            // Refusing nodes that already have a parent keeps each node in at most one child list.
            // A node may still be added under its own descendant, since no cycle check is made.
            if (node == null || node.Parent != null)
            {
                return false;
            }

            _children.Add(node);
            // Parent is set only after the list insert, so both links stay in step.
            node.Parent = this;

            return true;
        }

        /// <summary>
        /// Removes the specified node.
        /// </summary>
        /// <param name="node">the node to remove</param>
        /// <returns><c>true</c> if successfull; otherwise, <c>false</c></returns>
        public bool Remove(TreeNode<T> node)
        {
            // Null-conditional makes a null node fail this check and return false.
            if (this != node?.Parent)
            {
                return false;
            }

            // Parent is cleared before the list removal; the earlier check guarantees the node is
            // in this list.
            node.Parent = null;

            return _children.Remove(node);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Detach every child first so none keeps pointing back to this node after the list is
            // emptied.
            _children.ForEach(node => node.Parent = null);
            _children.Clear();
        }

        /// <summary>
        /// Determines whether this instance is parent of the specified node.
        /// </summary>
        /// <param name="node">the node to check</param>
        /// <returns><c>true</c> if this instance is parent of the specified node, <c>false</c> otherwise</returns>
        public bool IsParentOf(TreeNode<T> node)
        {
            return node != null ? this == node.Parent : false;
        }

        /// <summary>
        /// Determines whether this instance is a child of the specified node.
        /// </summary>
        /// <param name="node">The node to check.</param>
        /// <returns><c>true</c> if this instance is a child of the specified node, <c>false</c> otherwise</returns>
        public bool IsChildOf(TreeNode<T> node)
        {
            // Linear search of the other node's children, giving the same answer as IsParentOf
            // when links are consistent.
            return node != null ? node.Children.Contains(this) : false;
        }

        /// <summary>
        /// Determines whether this instance is ancestor of the specified node.
        /// </summary>
        /// <param name="node">the node to check</param>
        /// <returns><c>true</c> if this instance is ancestor of the specified node, <c>false</c> otherwise</returns>
        public bool IsAncestorOf(TreeNode<T> node)
        {
            if (node == null)
            {
                return false;
            }

            if (IsParentOf(node))
            {
                return true;
            }

            // Searches each child's subtree recursively, so a node at any depth below is found.
            bool result = false;
            int i = 0;
            while (!result && Children.Count > i)
            {
                result = Children[i].IsAncestorOf(node);
                ++i;
            }

            return result;
        }

        /// <summary>
        /// Determines whether this instance is descendant of the specified node.
        /// </summary>
        /// <param name="node">the node to check</param>
        /// <returns><c>true</c> if this instance is descendant of the specified node, <c>false</c> otherwise</returns>
        public bool IsDescendantOf(TreeNode<T> node)
        {
            if (node == null)
            {
                return false;
            }

            if (IsChildOf(node))
            {
                return true;
            }

            // Searches each child subtree of the given node recursively, so any depth is found.
            bool result = false;
            int i = 0;
            while (!result && node.Children.Count > i)
            {
                result = IsDescendantOf(node.Children[i]);
                ++i;
            }

            return result;
        }

        /// <summary>
        /// Gets the node leaves.
        /// </summary>
        /// <returns>The node leaves</returns>
        public List<TreeNode<T>> GetLeaves()
        {
            var result = new List<TreeNode<T>>();
            // A node with no children counts as its own leaf, so a lone root returns a list
            // holding just itself.
            if (Children.Any())
            {
                foreach (TreeNode<T> child in Children)
                {
                    // Leaves are gathered depth-first in child order, left to right.
                    result.AddRange(child.GetLeaves());
                }
            }
            else
            {
                result.Add(this);
            }

            return result;
        }

        /// <summary>
        /// Navigates in the hierarchy of child nodes and performs an action with the node.
        /// </summary>
        /// <typeparam name="TInput">an input type parameter</typeparam>
        /// <typeparam name="TOutput">an output type parameter</typeparam>
        /// <param name="action">the action to perform</param>
        /// <param name="input">the input</param>
        /// <param name="output">the output</param>
        public void Traverse<TInput, TOutput>(Action<TreeNode<T>, TInput, TOutput> action, TInput input, TOutput output)
        {
            Traverse(action, this, input, output);
        }

        /// <summary>
        /// Navigates in the hierarchy of child nodes and performs an action with the node.
        /// </summary>
        /// <param name="action">the action to perform</param>
        public void Traverse(Action<TreeNode<T>> action)
        {
            Traverse(action, this);
        }
    }
}
