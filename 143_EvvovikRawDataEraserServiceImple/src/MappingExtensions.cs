/*
 * Converts between the V2 API eraser descriptions and the Sidexis datagram contracts: ToDatagram
 * builds an eraser datagram whose categories come from ToCategoryDatagram, and ToEraseParameters
 * turns a stored category datagram back into erase parameters.
 */
using System.Linq;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
    internal static class MappingExtensions
    {
        #region Methods

        public static Sidexis.Services.Common.Contracts.EraserDatagram ToDatagram(this Api.RawDataEraser.V2.EraserDescription description)
        {
            var datagram = new Sidexis.Services.Common.Contracts.EraserDatagram();
            datagram.Guid = description.Guid;
            datagram.Title = description.Title;
            // Each category is mapped on its own, and a null DataCategories makes Select throw.
            datagram.RawDataCategories = description.DataCategories.Select(d => d.ToCategoryDatagram()).ToList();
            return datagram;
        }

        public static Sidexis.Services.Common.Contracts.RawDataCategoryDatagram ToCategoryDatagram(this Api.RawDataEraser.V2.DataCategoryDescription description)
        {
            var datagram = new Sidexis.Services.Common.Contracts.RawDataCategoryDatagram();
            datagram.Guid = description.Guid;
            datagram.Title = description.Title;
            // The default retention becomes the effective period, and every mapped category starts
            // enabled; for example, a default of 30 days gives EffectivePeriodInDays 30.
            datagram.EffectivePeriodInDays = description.DefaultRetentionPeriodInDays;
            datagram.IsEnabled = true;
            return datagram;
        }

        public static Api.RawDataEraser.V2.CategoryEraseParameters ToEraseParameters(this Sidexis.Services.Common.Contracts.RawDataCategoryDatagram datagram)
        {
            var parameters = new Api.RawDataEraser.V2.CategoryEraseParameters();
            parameters.Guid = datagram.Guid;
            // Only Guid and the effective period are carried over, so Title and IsEnabled do not
            // reach the erase parameters.
            parameters.EffectiveRetentionPeriodInDays = datagram.EffectivePeriodInDays;
            return parameters;
        }

        #endregion
    }
}
