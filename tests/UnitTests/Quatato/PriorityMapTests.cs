using System;
using System.Collections.Generic;
using Evvovik.Quatato.Visualization;
using Xunit;

namespace UnitTests.Quatato
{
    public class PriorityMapTests
    {
        private class A { }
        private class B { }
        private class C { }
        private class D { }

        [Fact]
        public void GenerateDictionary_NumbersTypesInTopologicalOrder()
        {
            var map = new PriorityMap();
            var updates = 0;
            // Counts events to show one notification per GenerateDictionary, not one per insert.
            map.PrioritiesUpdatedEvent += (s, e) => updates++;

            map.InsertNew(typeof(A), typeof(C));
            map.InsertBetween(typeof(A), typeof(C), typeof(B));
            map.GenerateDictionary();

            // Values are positions in the order A, B, C, with B inserted between A and C: 0, 1, 2.
            Assert.Equal(0.0, map[typeof(A)].Value);
            Assert.Equal(1.0, map[typeof(B)].Value);
            Assert.Equal(2.0, map[typeof(C)].Value);
            Assert.Equal(1, updates);
        }

        [Fact]
        public void GenerateDictionary_KeepsPriorityInstancesAndDropsRemovedTypes()
        {
            var map = new PriorityMap();
            map.InsertNew(typeof(A), typeof(B));
            map.GenerateDictionary();
            // Held to check that regeneration keeps the same Priority object for B.
            var priorityOfB = map[typeof(B)];

            map.InsertBefore(typeof(C), typeof(A));
            map.Remove(typeof(A));
            map.GenerateDictionary();

            // The existing instance is updated in place rather than replaced.
            Assert.Same(priorityOfB, map[typeof(B)]);
            Assert.Throws<KeyNotFoundException>(() => map[typeof(A)]);
        }

        [Fact]
        public void GenerateDictionary_CycleThrowsAndKeepsPreviousPriorities()
        {
            var map = new PriorityMap();
            map.InsertNew(typeof(A), typeof(B));
            map.GenerateDictionary();

            // B before D and D before A closes the cycle A -> B -> D -> A.
            map.InsertAfter(typeof(D), typeof(B));
            map.InsertBefore(typeof(D), typeof(A));

            // A failed generation leaves the priorities from the last successful run untouched.
            Assert.ThrowsAny<Exception>(() => map.GenerateDictionary());
            Assert.Equal(0.0, map[typeof(A)].Value);
            Assert.Equal(1.0, map[typeof(B)].Value);
        }

        [Fact]
        public void InsertNew_WithoutTypesIsRejected()
        {
            Assert.Throws<ArgumentException>(() => new PriorityMap().InsertNew());
        }
    }
}
