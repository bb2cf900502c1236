/*
 * Defines a closed set of toolbar registration categories as static singletons built once in the
 * static constructor, exposed individually and in two groupings.
 */
using System.Collections.Generic;

using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public class ToolbarRegistrationCategory : IRegistrationCategory
    {
        static ToolbarRegistrationCategory()
        {
            LightDesk = new ToolbarRegistrationCategory("LightDesk");
            MediaCompare = new ToolbarRegistrationCategory("MediaCompare");
            Imaging3D = new ToolbarRegistrationCategory("Imaging3D");
            PrintPreview = new ToolbarRegistrationCategory("PrintPreview");

            // All lists the four categories in this order, and AllExaminationWorkspaces is the
            // same list without PrintPreview.
            All = new List<IRegistrationCategory> { LightDesk, MediaCompare, Imaging3D, PrintPreview };
            AllExaminationWorkspaces = new List<IRegistrationCategory> { LightDesk, MediaCompare, Imaging3D};
        }

        /// <summary>
        /// Being private, the constructor allows only the four instances above, so categories can
        /// be compared by reference.
        /// </summary>
        private ToolbarRegistrationCategory(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static IRegistrationCategory LightDesk { get; private set; }
        public static IRegistrationCategory MediaCompare { get; private set; }
        public static IRegistrationCategory Imaging3D { get; private set; }
        public static IRegistrationCategory PrintPreview { get; private set; }

        public static IEnumerable<IRegistrationCategory> All { get; private set; }
        public static IEnumerable<IRegistrationCategory> AllExaminationWorkspaces { get; private set; }
    }
}
