using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Query.Contracts;
using Xunit;

namespace Data.Tests
{
    public class QueryElementSurrogateTests
    {
        [Fact]
        public void List_value_becomes_list_surrogate_of_its_item_type()
        {
            // The item type comes from the items, not from the declared List<object>: two ints
            // give a List<int> surrogate.
            QueryElementSurrogate surrogate = new QueryElement("Key", new List<object> { 3, 5 }, QueryOperator.InList);

            var typed = Assert.IsType<QueryElementSurrogate<List<int>>>(surrogate);
            Assert.Equal(new List<int> { 3, 5 }, typed.Value);
        }

        [Fact]
        public void Empty_list_falls_back_to_string_list()
        {
            // An empty list has no item to take a type from, so a string list is used.
            QueryElementSurrogate surrogate = new QueryElement("Key", new List<int>(), QueryOperator.InList);

            Assert.IsType<QueryElementSurrogate<List<string>>>(surrogate);
        }

        [Fact]
        public void List_with_items_of_different_types_throws()
        {
            var element = new QueryElement("Key", new List<object> { 3, "five" }, QueryOperator.InList);

            // All items must share one type. An int followed by a string is rejected.
            Assert.Throws<ArgumentException>(() => { QueryElementSurrogate unused = element; });
        }

        [Fact]
        public void Null_after_an_item_is_skipped_when_finding_the_item_type()
        {
            // The null is skipped when the item type is found, but it stays in the value.
            QueryElementSurrogate surrogate = new QueryElement("Key", new List<object> { "a", null }, QueryOperator.InList);

            var typed = Assert.IsType<QueryElementSurrogate<List<string>>>(surrogate);
            Assert.Equal(new List<string> { "a", null }, typed.Value);
        }

        [Fact]
        public void Value_type_without_a_surrogate_throws()
        {
            // There is no surrogate for decimal. The lookup fails with IndexOutOfRangeException,
            // not ArgumentException.
            var element = new QueryElement("Price", 2.5m, QueryOperator.Equal);

            Assert.Throws<IndexOutOfRangeException>(() => { QueryElementSurrogate unused = element; });
        }
    }
}
