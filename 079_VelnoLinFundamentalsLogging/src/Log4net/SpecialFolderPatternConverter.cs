using System;
using log4net.Util;
using System.IO;

namespace VelnoLin.Fundamentals.Logging.Log4net
{
    /// <seealso cref="log4net.Util.PatternConverter" />
    public class SpecialFolderPatternConverter : PatternConverter
    {
        /// <summary>
        /// Writes the converted pattern to the output writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="state">The state object on which the pattern converter should be executed.</param>
        protected override void Convert(TextWriter writer, object state)
        {
            // Option is the text given with the pattern name in the log4net configuration. It is
            // matched to a SpecialFolder member ignoring case, so "applicationdata" and
            // "ApplicationData" resolve to the same folder. A name that is not a member throws
            // when the pattern is converted.
            var specialFolder = (System.Environment.SpecialFolder)Enum.Parse(typeof (System.Environment.SpecialFolder), Option, true);
            // GetFolderPath can return an empty string for a folder that does not exist on this
            // machine; in that case nothing is written for this part of the path.
            writer.Write(System.Environment.GetFolderPath(specialFolder));
        }
    }
}
