namespace VelnoLin.Tools.Extensions.Query
{
    public enum QueryOrderType
    {
        /// <summary>
        /// None is 0, so an unset field of this type reads as None.
        /// </summary>
        None = 0,

        Ascending = 1,

        Descending = 2
    }
}
