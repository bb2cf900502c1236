using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace VelnoLin.Tools.Context
{
    /// <summary>
    /// The shell area (region, workspace, toolbar, menu group...) a view or command belongs to.
    /// Categories combine with <c>|</c> like flags: a combined category stands for each of its
    /// parts. There are more categories than bits in a <see cref="long"/>, hence a class.
    /// </summary>
    public sealed class ContextCategory : IEquatable<ContextCategory>
    {
        /// <summary>
        /// Must stay declared above every Define call, together with DefineLock. Static
        /// initialisers run in text order, so placed lower, Define would find a null list and lock
        /// on null.
        /// </summary>
        private static readonly List<ContextCategory> Defined = new List<ContextCategory>();
        private static readonly object DefineLock = new object();

        /// <summary>
        /// One bit per defined category. A combined category has several bits set.
        /// </summary>
        private readonly BigInteger _bits;
        private readonly string _name;

        /// <summary>No category.</summary>
        public static readonly ContextCategory None = new ContextCategory(BigInteger.Zero, nameof(None));

        /// <summary>
        /// Bits follow declaration order: Administration gets bit 0 (value 1),
        /// AllViewsWithout3DArea gets bit 1 (value 2), and so on. Moving or inserting a line
        /// changes the bits of every category below it.
        /// </summary>
        public static readonly ContextCategory Administration = Define(nameof(Administration));
        public static readonly ContextCategory AllViewsWithout3DArea = Define(nameof(AllViewsWithout3DArea));
        public static readonly ContextCategory AnalysisCephalometrics = Define(nameof(AnalysisCephalometrics));
        public static readonly ContextCategory AnalysisEndoscopic = Define(nameof(AnalysisEndoscopic));
        public static readonly ContextCategory AnalysisIntraoral = Define(nameof(AnalysisIntraoral));
        public static readonly ContextCategory Anonymous = Define(nameof(Anonymous));
        public static readonly ContextCategory AppLaunchPadButtonOptionsF1 = Define(nameof(AppLaunchPadButtonOptionsF1));
        public static readonly ContextCategory Application = Define(nameof(Application));
        public static readonly ContextCategory ApplicationLayer = Define(nameof(ApplicationLayer));
        public static readonly ContextCategory BottomDock = Define(nameof(BottomDock));
        public static readonly ContextCategory BottomLeft = Define(nameof(BottomLeft));
        public static readonly ContextCategory Center = Define(nameof(Center));
        public static readonly ContextCategory Configuration = Define(nameof(Configuration));
        public static readonly ContextCategory ControlPanelActions = Define(nameof(ControlPanelActions));
        public static readonly ContextCategory ControlPanelContent = Define(nameof(ControlPanelContent));
        public static readonly ContextCategory DataAndPreview = Define(nameof(DataAndPreview));
        public static readonly ContextCategory DefaultHome = Define(nameof(DefaultHome));
        public static readonly ContextCategory Diagnostic1200 = Define(nameof(Diagnostic1200));
        public static readonly ContextCategory Dialog = Define(nameof(Dialog));
        public static readonly ContextCategory DisplayContent = Define(nameof(DisplayContent));
        public static readonly ContextCategory DocumentWorkspacesBottomDock = Define(nameof(DocumentWorkspacesBottomDock));
        public static readonly ContextCategory Editor = Define(nameof(Editor));
        public static readonly ContextCategory Editors = Define(nameof(Editors));
        public static readonly ContextCategory Gallery3 = Define(nameof(Gallery3));
        public static readonly ContextCategory Global = Define(nameof(Global));
        public static readonly ContextCategory GlobalHelpAction = Define(nameof(GlobalHelpAction));
        public static readonly ContextCategory GlobalWorkspace = Define(nameof(GlobalWorkspace));
        public static readonly ContextCategory Hidden = Define(nameof(Hidden));
        public static readonly ContextCategory HomeScreen = Define(nameof(HomeScreen));
        public static readonly ContextCategory ImageViewingCompare = Define(nameof(ImageViewingCompare));
        public static readonly ContextCategory Imaging = Define(nameof(Imaging));
        public static readonly ContextCategory Implantology = Define(nameof(Implantology));
        public static readonly ContextCategory InformationArea = Define(nameof(InformationArea));
        public static readonly ContextCategory Intraoral = Define(nameof(Intraoral));
        public static readonly ContextCategory Kst = Define(nameof(Kst));
        public static readonly ContextCategory LayoutRegionLeftTopBar = Define(nameof(LayoutRegionLeftTopBar));
        public static readonly ContextCategory LayoutRegionMainContent = Define(nameof(LayoutRegionMainContent));
        public static readonly ContextCategory LayoutRegionMiddleTopBar = Define(nameof(LayoutRegionMiddleTopBar));
        public static readonly ContextCategory LightDesk = Define(nameof(LightDesk));
        public static readonly ContextCategory Media = Define(nameof(Media));
        public static readonly ContextCategory MediaCompare = Define(nameof(MediaCompare));
        public static readonly ContextCategory MediaCompareWorkspace = Define(nameof(MediaCompareWorkspace));
        public static readonly ContextCategory MediaGallery = Define(nameof(MediaGallery));
        public static readonly ContextCategory MediaWorkspace = Define(nameof(MediaWorkspace));
        public static readonly ContextCategory MediaWorkspaceSelector = Define(nameof(MediaWorkspaceSelector));
        public static readonly ContextCategory Medium = Define(nameof(Medium));
        public static readonly ContextCategory Model = Define(nameof(Model));
        public static readonly ContextCategory Module = Define(nameof(Module));
        public static readonly ContextCategory MultiSelectEditor = Define(nameof(MultiSelectEditor));
        public static readonly ContextCategory Nucleus = Define(nameof(Nucleus));
        public static readonly ContextCategory OpenTabs = Define(nameof(OpenTabs));
        public static readonly ContextCategory Pages = Define(nameof(Pages));
        public static readonly ContextCategory PanoImaging = Define(nameof(PanoImaging));
        public static readonly ContextCategory Patient = Define(nameof(Patient));
        public static readonly ContextCategory PatientDisplay = Define(nameof(PatientDisplay));
        public static readonly ContextCategory PatientDocumentation = Define(nameof(PatientDocumentation));
        public static readonly ContextCategory PrecisionImaging = Define(nameof(PrecisionImaging));
        public static readonly ContextCategory PrintMedia = Define(nameof(PrintMedia));
        public static readonly ContextCategory PrintPreview = Define(nameof(PrintPreview));
        public static readonly ContextCategory Processing = Define(nameof(Processing));
        public static readonly ContextCategory QuickControl = Define(nameof(QuickControl));
        public static readonly ContextCategory ReportingProcedure = Define(nameof(ReportingProcedure));
        public static readonly ContextCategory Right = Define(nameof(Right));
        public static readonly ContextCategory SchemasImages = Define(nameof(SchemasImages));
        public static readonly ContextCategory Selection = Define(nameof(Selection));
        public static readonly ContextCategory SelectionWorkspaceAppLaunchPadBottomBar = Define(nameof(SelectionWorkspaceAppLaunchPadBottomBar));
        public static readonly ContextCategory Settings = Define(nameof(Settings));
        public static readonly ContextCategory SettingsWorkspace = Define(nameof(SettingsWorkspace));
        public static readonly ContextCategory ShellBottomLogo = Define(nameof(ShellBottomLogo));
        public static readonly ContextCategory ShellRibbonBar = Define(nameof(ShellRibbonBar));
        public static readonly ContextCategory ShellTopLogo = Define(nameof(ShellTopLogo));
        public static readonly ContextCategory Skia = Define(nameof(Skia));
        public static readonly ContextCategory StlExport = Define(nameof(StlExport));
        public static readonly ContextCategory System = Define(nameof(System));
        public static readonly ContextCategory Toolbar = Define(nameof(Toolbar));
        public static readonly ContextCategory Top = Define(nameof(Top));
        public static readonly ContextCategory Transferfunction = Define(nameof(Transferfunction));
        public static readonly ContextCategory Treatment = Define(nameof(Treatment));
        public static readonly ContextCategory UnencodablePatientBarcode = Define(nameof(UnencodablePatientBarcode));
        public static readonly ContextCategory UpperRight = Define(nameof(UpperRight));
        public static readonly ContextCategory User = Define(nameof(User));
        public static readonly ContextCategory Various = Define(nameof(Various));
        public static readonly ContextCategory VolumeAdjustmentToolbar = Define(nameof(VolumeAdjustmentToolbar));
        public static readonly ContextCategory Workflow = Define(nameof(Workflow));
        public static readonly ContextCategory Workspace = Define(nameof(Workspace));
        public static readonly ContextCategory Workspace2D = Define(nameof(Workspace2D));
        public static readonly ContextCategory Workspace2DToolbar = Define(nameof(Workspace2DToolbar));
        public static readonly ContextCategory Workspace3D = Define(nameof(Workspace3D));
        public static readonly ContextCategory Workspace3DToolbar = Define(nameof(Workspace3DToolbar));
        public static readonly ContextCategory WorkspaceConfiguration = Define(nameof(WorkspaceConfiguration));
        public static readonly ContextCategory WorkspaceContext = Define(nameof(WorkspaceContext));
        public static readonly ContextCategory WorkspacePatientManagement = Define(nameof(WorkspacePatientManagement));
        public static readonly ContextCategory presentationSettings = Define(nameof(presentationSettings));

        /// <summary>Every defined category.</summary>
        public static readonly ContextCategory All = new ContextCategory(Defined.Aggregate(BigInteger.Zero, (bits, category) => bits | category._bits), nameof(All));

        /// <summary>
        /// Only Define, None, All and the operators create instances. Results of the operators have
        /// no name.
        /// </summary>
        private ContextCategory(BigInteger bits, string name)
        {
            _bits = bits;
            _name = name;
        }

        /// <summary>The single categories this one is made of.</summary>
        public IEnumerable<ContextCategory> Parts
        {
            // A defined category counts as a part when all its bits are set here. None has no
            // parts, and an unnamed value equal to a single category has that category as its one
            // part.
            get { return Defined.Where(category => (_bits & category._bits) == category._bits).ToList(); }
        }

        /// <summary>True if every part of <paramref name="other"/> is a part of this category.</summary>
        public bool HasFlag(ContextCategory other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            // Passing None always gives true, since zero bits are a subset of anything. Example:
            // (Top | Right).HasFlag(Top) is true, while Top.HasFlag(Top | Right) is false.
            return (_bits & other._bits) == other._bits;
        }

        /// <summary>True if this category and <paramref name="other"/> share a part.</summary>
        public bool Overlaps(ContextCategory other)
        {
            // None overlaps nothing, not even None itself.
            return other != null && !(_bits & other._bits).IsZero;
        }

        public static ContextCategory operator |(ContextCategory left, ContextCategory right)
        {
            // Null acts as no category and the other operand comes back as it is, so null | null
            // is null.
            if (left == null) return right;
            if (right == null) return left;
            // The result has no name even when it equals a defined category. Equality goes by
            // bits, so Top | Top == Top holds, and ToString still prints "Top" via Parts.
            return new ContextCategory(left._bits | right._bits, null);
        }

        public static ContextCategory operator &(ContextCategory left, ContextCategory right)
        {
            // Unlike the | operator, a null operand gives None here, never null.
            if (left == null || right == null) return None;
            return new ContextCategory(left._bits & right._bits, null);
        }

        public static bool operator ==(ContextCategory left, ContextCategory right)
        {
            // ReferenceEquals keeps this from calling itself. Two nulls are equal, and null never
            // equals a category.
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(ContextCategory left, ContextCategory right)
        {
            return !(left == right);
        }

        public bool Equals(ContextCategory other)
        {
            // Only the bits count, never the name. The | of all defined categories equals All.
            return !ReferenceEquals(other, null) && _bits == other._bits;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ContextCategory);
        }

        public override int GetHashCode()
        {
            // Equal bits give equal hashes, matching Equals.
            return _bits.GetHashCode();
        }

        public override string ToString()
        {
            // Named instances, including None and All, print their own name, so All prints "All"
            // rather than its 93 parts.
            if (_name != null)
            {
                return _name;
            }

            var parts = Parts.Select(category => category._name).ToList();
            // An unnamed value with no bits, such as Top & Right, prints "None".
            return parts.Count == 0 ? nameof(None) : string.Join(" | ", parts);
        }

        private static ContextCategory Define(string name)
        {
            // Reading the count and adding the new category happen under one lock, so two calls
            // can't get the same bit.
            lock (DefineLock)
            {
                // The bit index is the count before adding: the first call gets 1 and the tenth
                // gets 512.
                var category = new ContextCategory(BigInteger.One << Defined.Count, name);
                Defined.Add(category);
                return category;
            }
        }
    }
}
