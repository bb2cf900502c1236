/*
 * Two fixed GUID keys for tools sections, held as static readonly fields.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.ToolsArea
{
    public class SystemToolsSections
    {
        public static readonly Guid ExposureToolsSectionKey = new("78929401-DF02-4CA5-8EB4-576B055A4675");
        public static readonly Guid SidexisManagerToolsSectionKey = new("AC345BC2-3F3C-4001-A2A0-228D708B197F");
    }
}
