namespace VelnoLin.Business.MediaManagement.TransferFunction
{
    /// <summary>
    /// The density regions of a volume's transfer function, in ascending density. A transfer
    /// curve holds one pair of control points (lower, upper) per region in this order.
    /// </summary>
    public enum RegionsEnum
    {
        Air = 0,
        Tissue = 1,
        Dentin = 2,
        Bone = 3,
        Enamel = 4,
        Metal = 5,
        Placeholder = 6
    }
}
