/*
 * Groups a projection type, a property name and an untyped value into one record.
 */
#region


#endregion

namespace Evvovik.Business.Imaging3D
{
    internal class Imaging3DLayoutSettings
    {
        public ProjectionType ProjectionType { get; set; }
        public string Property { get; set; }
        public object Value { get; set; }
    }
}
