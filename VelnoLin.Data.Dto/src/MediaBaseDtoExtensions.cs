namespace VelnoLin.Data.Dto
{
    public static class MediaBaseDtoExtensions
    {
        /// <summary>
        /// Outsourced (moved out of the media storage) and not brought back since.
        /// </summary>
        public static bool IsOutsourced(this MediaBaseDto record)
        {
            if (!record.OutsourcedDate.HasValue)
            {
                return false;
            }

            return !record.InsourcedDate.HasValue || record.InsourcedDate.Value < record.OutsourcedDate.Value;
        }
    }
}
