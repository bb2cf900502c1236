using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// The persistence map of <see cref="Rotation"/>: the three angles, version 1.
    /// </summary>
    public partial struct Rotation
    {
        private const string RotationMapIdentifier = "VelnoLin.Tools.Extensions.Rotation";

        /// <summary>
        /// Maps a rotation to its stored <see cref="MetaObject"/> and back
        /// (<c>Mapper.Map(rotation)</c>, <c>Mapper.Map&lt;Rotation&gt;(metaObject)</c>).
        /// </summary>
        public static GenericTypeMapper Mapper { get; } = CreateMapper();

        private static GenericTypeMapper CreateMapper()
        {
            var mapper = new GenericTypeMapper();
            mapper.DefineMap<Rotation>(1, RotationMapIdentifier, true)
                .Ctor(m => new Rotation(m.GetValue(r => r.U), m.GetValue(r => r.V), m.GetValue(r => r.Z)))
                .Prop(r => r.U)
                .Prop(r => r.V)
                .Prop(r => r.Z);
            return mapper;
        }
    }
}
