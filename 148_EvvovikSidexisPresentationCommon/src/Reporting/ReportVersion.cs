/*
 * Defines an empty report version type with only a parameterless constructor and no state.
 */
using System.Drawing.Printing;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Progress;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public class ReportVersion
    {
        #region Methods

        public ReportVersion()
        {
        }

        #endregion
    }
}
