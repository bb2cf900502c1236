namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// How a rectangle annotation (the outline of another frame's slice) is drawn.
    /// </summary>
    public enum RectangleAnnotationAppearance
    {
        Default,
        Normal,
        Outline,
        Colored,
        Shadowed,
        WholeXorCut,
        FourTriangles,
        AxialPlextorReferenceRectangle,
        RoiLsaPositionOnTsa,
        __DoNotUse_CorrespondingToProjection
    }
}
