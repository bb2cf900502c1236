using System;
using System.Collections.Generic;
using Evvovik.Business.MediaDisplay;
using VelnoLin.Tools.Exceptions;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The light desk's placeholders and its tree of frames, placeholders and viewsets (part 030).
    /// </summary>
    public class LightDeskModelTests
    {
        [Fact]
        public void A_placeholder_is_never_smaller_than_zero_nor_placed_at_a_negative_offset()
        {
            // A negative width or offset is clamped to zero rather than refused. The second
            // constructor argument becomes OrderPosition.
            var placeholder = new PlaceholderModel(Guid.NewGuid(), 3)
            {
                Width = -10,
                Height = 240,
                X = -5,
                Y = 12.5
            };

            Assert.Equal(0, placeholder.Width);
            Assert.Equal(240, placeholder.Height);
            Assert.Equal(0, placeholder.X);
            Assert.Equal(12.5, placeholder.Y);
            Assert.Equal(3, placeholder.OrderPosition);
        }

        [Fact]
        public void A_placeholder_refuses_a_size_that_is_not_a_number()
        {
            var placeholder = new PlaceholderModel(Guid.NewGuid(), 0) { Width = 100 };

            // Unlike a negative value, NaN throws, and the width keeps its previous 100.
            Assert.Throws<OwsInvalidArgumentException>(() => placeholder.Width = double.NaN);
            Assert.Equal(100, placeholder.Width);
        }

        [Fact]
        public void A_placeholder_guid_goes_back_one_step_and_the_empty_guid_is_refused()
        {
            var placeholder = new PlaceholderModel(Guid.NewGuid(), 0);
            var original = placeholder.Guid;
            var copy = Guid.NewGuid();

            Assert.Throws<OwsInvalidArgumentException>(() => placeholder.UpdateGuid(Guid.Empty));

            placeholder.UpdateGuid(copy);
            Assert.Equal(copy, placeholder.Guid);
            placeholder.ResetGuid();
            Assert.Equal(original, placeholder.Guid);
            // A second reset stays at the guid given at construction.
            placeholder.ResetGuid();
            Assert.Equal(original, placeholder.Guid);
        }

        [Fact]
        public void The_light_desk_tree_keeps_each_node_under_one_parent_and_lists_its_leaves()
        {
            var root = new TreeNode<LightDeskMediaData> { Data = new LightDeskMediaData() };
            var viewset = new TreeNode<LightDeskMediaData> { Data = new LightDeskMediaData() };
            var placeholder = new TreeNode<LightDeskMediaData>
            {
                Data = new LightDeskMediaData { Placeholder = new PlaceholderModel(Guid.NewGuid(), 1) }
            };
            var frame = new TreeNode<LightDeskMediaData> { Data = new LightDeskMediaData() };

            // A node without children is its own only leaf.
            Assert.Single(root.GetLeaves(), root);

            Assert.True(root.Add(viewset));
            Assert.True(viewset.Add(placeholder));
            Assert.True(viewset.Add(frame));
            // The frame already has a parent, so adding it elsewhere is refused and it stays under
            // viewset.
            Assert.False(root.Add(frame));
            Assert.Same(viewset, frame.Parent);

            // Only childless nodes count as leaves, listed in the order they were added.
            Assert.Equal(new[] { placeholder, frame }, root.GetLeaves());
            Assert.True(placeholder.Data.RepresentsPlaceholder());
            Assert.False(frame.Data.RepresentsPlaceholder());

            // Only the parent can remove a node.
            Assert.False(root.Remove(frame));
            Assert.True(viewset.Remove(frame));
            Assert.Null(frame.Parent);

            var visited = new List<TreeNode<LightDeskMediaData>>();
            // The action sees each node before its children, and the removed frame is no longer
            // reached.
            root.Traverse<object, List<TreeNode<LightDeskMediaData>>>((node, input, output) => output.Add(node), null, visited);
            Assert.Equal(new[] { root, viewset, placeholder }, visited);
        }
    }
}
