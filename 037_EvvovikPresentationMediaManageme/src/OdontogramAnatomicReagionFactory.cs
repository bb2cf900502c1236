using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Builds the teeth an odontogram offers for selection: the permanent teeth (FDI quadrants 1
    /// to 4, teeth 1 to 8) and, for a mixed dentition, also the deciduous teeth (quadrants 5 to 8,
    /// teeth 1 to 5). Each tooth carries its FDI number as its shown number.
    /// </summary>
    internal static class OdontogramAnatomicReagionFactory
    {
        public static IEnumerable<OdontogramAnatomicRegion> Create(bool mixedDentition)
        {
            var regions = new List<OdontogramAnatomicRegion>();
            AddQuadrants(regions, 1, 4, 8);
            if (mixedDentition)
            {
                AddQuadrants(regions, 5, 8, 5);
            }

            return regions;
        }

        private static void AddQuadrants(List<OdontogramAnatomicRegion> regions, int firstQuadrant, int lastQuadrant, int teethPerQuadrant)
        {
            for (var quadrant = firstQuadrant; quadrant <= lastQuadrant; quadrant++)
            {
                for (var tooth = 1; tooth <= teethPerQuadrant; tooth++)
                {
                    var number = (quadrant * 10 + tooth).ToString(CultureInfo.InvariantCulture);
                    var name = (OdontogramAnatomicRegionName)Enum.Parse(typeof(OdontogramAnatomicRegionName), "Tooth" + number);
                    regions.Add(new OdontogramAnatomicRegion(name, number));
                }
            }
        }
    }
}
