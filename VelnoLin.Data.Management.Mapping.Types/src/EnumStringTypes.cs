using NHibernate.Type;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Order;

namespace VelnoLin.Data.Management.Mapping.Types
{
    // Each type stores its enum in a text column under the member's name (e.g. "Female"), so the
    // stored value does not depend on the enum's numbers.

    /// <summary>Stores a <see cref="Sex"/> by name.</summary>
    public class GenderStringType : EnumStringType<Sex>
    {
    }

    /// <summary>Stores a <see cref="MediaCategory"/> by name.</summary>
    public class MediaCategoryStringType : EnumStringType<MediaCategory>
    {
    }

    /// <summary>Stores a <see cref="MediaClassification"/> by name.</summary>
    public class MediaClassificationStringType : EnumStringType<MediaClassification>
    {
    }

    /// <summary>Stores an <see cref="OrderExecutionMode"/> by name.</summary>
    public class OrderExecutionModeStringType : EnumStringType<OrderExecutionMode>
    {
    }

    /// <summary>Stores an <see cref="OrderState"/> by name.</summary>
    public class OrderStateStringType : EnumStringType<OrderState>
    {
    }

    /// <summary>Stores a <see cref="ScanMode"/> by name.</summary>
    public class ScanModeStringType : EnumStringType<ScanMode>
    {
    }
}
