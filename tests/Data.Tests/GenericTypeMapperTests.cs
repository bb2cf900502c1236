using System;
using VelnoLin.Tools.TypeMapping;
using Xunit;

namespace Data.Tests
{
    public class GenericTypeMapperTests
    {
        private sealed class Constraint
        {
            public Constraint(Guid itemGuid, double width)
            {
                ItemGuid = itemGuid;
                Width = width;
                // Every construction makes a new Guid. Only a map that stores Guid and sets it
                // after construction keeps the original one.
                Guid = Guid.NewGuid();
            }

            public Guid Guid { get; private set; }

            public Guid ItemGuid { get; }

            public double Width { get; }

            public double OldWidth => Width;
        }

        private static GenericTypeMapper CreateMapper()
        {
            var mapper = new GenericTypeMapper();
            // Version 1 keeps the width as OldWidth and stores no Guid. The false flag marks it as
            // a map that is not used for writing.
            mapper.DefineMap<Constraint>(1, "Constraint", false)
                .Ctor(m => new Constraint(m.GetValue(c => c.ItemGuid), m.GetValue(c => c.OldWidth)))
                .Prop(c => c.ItemGuid)
                .Prop(c => c.OldWidth);
            // Version 2, flagged true, is the map that Map(source) writes with.
            mapper.DefineMap<Constraint>(2, "Constraint", true)
                .Ctor(m => new Constraint(m.GetValue(c => c.ItemGuid), m.GetValue(c => c.Width)))
                .Prop(c => c.Guid)
                .Prop(c => c.ItemGuid)
                .Prop(c => c.Width);
            return mapper;
        }

        [Fact]
        public void Writes_with_the_write_map_and_reads_back_its_values()
        {
            var mapper = CreateMapper();
            var source = new Constraint(Guid.NewGuid(), 12.5);

            MetaObject stored = mapper.Map(source);
            Constraint read = mapper.Map<Constraint>(stored);

            Assert.Equal(2, stored.Version);
            Assert.Equal(source.Guid, read.Guid);
            Assert.Equal(source.ItemGuid, read.ItemGuid);
            Assert.Equal(12.5, read.Width);
        }

        [Fact]
        public void Data_of_an_older_version_is_read_with_that_version_map()
        {
            var mapper = CreateMapper();
            var itemGuid = Guid.NewGuid();
            // A hand-built version 1 object, shaped as older stored data.
            var stored = new MetaObject("Constraint", 1);
            stored.SetValue("ItemGuid", itemGuid);
            stored.SetValue("OldWidth", 3.0);

            Constraint read = mapper.Map<Constraint>(stored);

            Assert.Equal(itemGuid, read.ItemGuid);
            Assert.Equal(3.0, read.Width);
            // Version 1 stores no Guid, so the read object keeps the one its constructor made.
            Assert.NotEqual(Guid.Empty, read.Guid);
        }

        [Fact]
        public void Unknown_version_throws()
        {
            // No map is defined for version 3.
            Assert.Throws<InvalidOperationException>(() => CreateMapper().Map<Constraint>(new MetaObject("Constraint", 3)));
        }
    }
}
