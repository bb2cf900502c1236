using System;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;

namespace VelnoLin.Fundamentals.UI.Controls.Odontogram
{
    /// <summary>
    /// Extension methods.
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// Attempt to return the tooth quadrant number from a <see cref="OdontogramAnatomicRegion"/>.
        /// </summary>
        /// <param name="logicalName">The beginning of an <see cref="OdontogramAnatomicRegionName"/>.</param>
        /// <returns>
        /// The tooth quadrant number ranging from <let>1</let> to
        /// <let>4</let> representing the Q1, Q2, Q3 and Q4 quadrants
        /// in that order, if the operation succeeds, <let>-1</let> otherwise.
        /// </returns>
        public static int GetToothQuadrantNumber(
            this OdontogramAnatomicRegionName logicalName
        )
        {
            // Reads the region's enum name, so the parsing below relies on names of the form
            // "Tooth" followed by a quadrant digit and a tooth digit.
            string logicalNameText;
            logicalNameText = logicalName.ToString();

            // Contains, not StartsWith: the Substring offsets assume "Tooth" is at the start of
            // the name.
            if (!logicalNameText.Contains("Tooth"))
            {
                return -1;
            }

            // Character 5 is the quadrant digit. int.Parse throws if it is not a digit, and
            // Substring throws if the name ends right after "Tooth".
            var toothQuadrant = int.Parse(
                logicalNameText.Substring(5, 1)
            );

            // Quadrants 5 to 8 map onto 1 to 4, so 5 becomes 1 and 8 becomes 4, and all eight
            // quadrants share four templates.
            if (toothQuadrant > 4)
            {
                toothQuadrant -= 4;
            }

            return toothQuadrant;
        }

        /// <summary>
        /// Attempt to return the tooth number from a <see cref="OdontogramAnatomicRegion"/>.
        /// </summary>
        /// <param name="logicalName">The beginning of an <see cref="OdontogramAnatomicRegionName"/>.</param>
        /// <returns>
        /// A nonnegative integer representing the tooth number, if the operation
        /// succeeds, <let>-1</let> otherwise.
        /// </returns>
        public static int GetToothNumber(
            this OdontogramAnatomicRegionName logicalName
        )
        {
            string logicalNameText;
            logicalNameText = logicalName.ToString();

            if (!logicalNameText.Contains("Tooth"))
            {
                return -1;
            }

            // Character 6 is the tooth digit. Only one digit is read, so "Tooth26" gives 6.
            return int.Parse(logicalNameText.Substring(6, 1));
        }
    }
}
