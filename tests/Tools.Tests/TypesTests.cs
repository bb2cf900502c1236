using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Xunit;

namespace Tools.Tests
{
    public class TypesTests
    {
        [Fact]
        public void ChangeActionList_RunsTheActionPerChangeButNotForNoOps()
        {
            var calls = 0;
            var list = new ChangeActionList<int>(() => calls++);

            list.Add(1);
            // Removing an absent item and clearing an empty list change nothing and run no action.
            // The 2 counts the Add and the Remove of 1.
            list.Remove(42);
            list.Remove(1);
            list.Clear();

            Assert.Equal(2, calls);
        }

        [Fact]
        public void ChangeActionList_BulkChangeRunsTheActionOnceAtTheOutermostEnd()
        {
            var calls = 0;
            var list = new ChangeActionList<string>(() => calls++);

            // Nested bulk scopes defer the action, and it runs once when the outermost scope ends.
            using (list.BeginBulkChange())
            {
                list.Add("a");
                using (list.BeginBulkChange())
                {
                    list.Insert(0, "b");
                }

                // The end of the inner scope does not run the action.
                Assert.Equal(0, calls);
                list.Remove("a");
            }

            Assert.Equal(1, calls);
            Assert.Equal(new[] { "b" }, list.ToArray());
        }

        [Fact]
        public void Range_ClampValue_MovesValuesIntoTheInterval()
        {
            // With an infinite upper bound the range is open-ended above.
            var range = RangeWithDefault.Of(0.0, double.PositiveInfinity, 512.0);

            Assert.Equal(0.0, range.ClampValue(-10));
            Assert.Equal(7.5, range.ClampValue(7.5));
            // NaN passes through unclamped.
            Assert.True(double.IsNaN(range.ClampValue(double.NaN)));
            Assert.False(Range.Of<double>(-45, 45).ContainsValue(45.1));
            // Both bounds are inclusive: -45 is inside, 45.1 is outside.
            Assert.True(Range.Of<double>(-45, 45).ContainsValue(-45));
        }

        [Fact]
        public void RangeWithDefault_RejectsADefaultOutsideTheInterval()
        {
            Assert.Throws<ArgumentException>(() => RangeWithDefault.Of<double>(-90, 90, 91));
            // A minimum above the maximum is rejected too.
            Assert.Throws<ArgumentException>(() => Range.Of(5, 1));
        }

        [Fact]
        public void Pose3D_Inverse_UndoesRotationAndTranslation()
        {
            // Yaw 90 with translation (1,0,0) inverts to yaw -90 and translation (0,1,0), the
            // translation rotated back and negated.
            var inverse = new Pose3D(0, 0, 90, 1, 0, 0).Inverse();

            Assert.Equal(-90, inverse.Yaw, 6);
            Assert.Equal(0, inverse.X, 6);
            Assert.Equal(1, inverse.Y, 6);
            Assert.Equal(0, inverse.Z, 6);

            var pose = new Pose3D(10, -20, 30, 4, 5, -6);
            var back = pose.Inverse().Inverse();

            Assert.Equal(pose.Roll, back.Roll, 6);
            Assert.Equal(pose.Pitch, back.Pitch, 6);
            Assert.Equal(pose.Yaw, back.Yaw, 6);
            Assert.Equal(pose.X, back.X, 6);
            Assert.Equal(pose.Y, back.Y, 6);
            Assert.Equal(pose.Z, back.Z, 6);
            // Neutral is its own inverse.
            Assert.Equal(Pose3D.Neutral, Pose3D.Neutral.Inverse());
        }

        [Fact]
        public void ToEnum_ParsesNamesCaseInsensitivelyAndRejectsUnknownText()
        {
            Assert.Equal(Sex.Female, "female".ToEnum<Sex>());
            // Text can map to a member of another name: "Diverse" gives Unisex.
            Assert.Equal(Sex.Unisex, "Diverse".ToEnum<Sex>());
            Assert.Throws<ArgumentException>(() => "Robot".ToEnum<Sex>());
            // Numeric text is rejected, unlike Enum.Parse, which accepts numbers.
            Assert.Throws<ArgumentException>(() => "7".ToEnum<Sex>());
        }

        [Fact]
        public void Chunkify_SplitsInOrderWithTheRestLast()
        {
            // 250 items in chunks of 100 give 100, 100 and 50, and the last chunk starts at 200.
            var chunks = Enumerable.Range(0, 250).Chunkify(100).ToList();

            Assert.Equal(new[] { 100, 100, 50 }, chunks.Select(chunk => chunk.Count));
            Assert.Equal(200, chunks[2][0]);
            // The chunk size must be positive.
            Assert.Throws<ArgumentOutOfRangeException>(() => new[] { 1 }.Chunkify(0));
        }

        [Fact]
        public void QueryObjections_AreEvaluatedByKind()
        {
            Assert.True(QueryObjection.None.IsUnobjected());
            // A plain objection counts neither as unobjected nor as rejected. Only a
            // QueryRejection is rejected.
            Assert.False(new QueryObjection("unsaved").AsEnumerable().IsUnobjected());
            Assert.False(new QueryObjection("unsaved").AsEnumerable().IsRejected());
            Assert.True(QueryRejection.NotImplemented.AsEnumerable().IsRejected());
        }

        [Fact]
        public void GetName_ReturnsTheLastMemberOfTheChain()
        {
            var holder = new Tuple<Tuple<string>>(Tuple.Create("x"));
            Expression<Func<string>> expression = () => holder.Item1.Item1;

            // Only the outermost member's name, "Item1", is returned, not the whole chain.
            Assert.Equal("Item1", expression.GetName());
            // An expression without member access throws.
            Assert.Throws<ArgumentException>(() => ((Expression<Func<string>>)(() => "constant")).GetName());
        }

        [Fact]
        public void InvokeIfTypeIs_RunsOnlyForTheMatchingType()
        {
            object value = "text";

            Assert.Equal(4, value.InvokeIfTypeIs<string, int>(text => text.Length));
            // A non-matching type gives default(TResult), here 0, and the void form returns false.
            Assert.Equal(0, value.InvokeIfTypeIs<Uri, int>(uri => 1));
            Assert.False(value.InvokeIfTypeIs<Uri>(uri => { }));
        }
    }
}
