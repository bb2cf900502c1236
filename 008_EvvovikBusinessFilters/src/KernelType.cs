namespace Evvovik.Business.Filters
{
    /// <summary>kernel type</summary>
    internal enum KernelType
    {
        /// <summary>
        /// With no values assigned, KT1 is 0 and KT2 is 1.
        /// </summary>
        KT1,

        KT2
    }
}
