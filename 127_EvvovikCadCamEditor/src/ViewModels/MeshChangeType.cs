/*
 * Names three kinds of mesh change: validity, label and import acceptance.
 */
namespace Evvovik.CadCamEditor.ViewModels
{
    public enum MeshChangeType
    {
        VALIDITY_CHANGE,
        LABEL_CHANGE,
        ACCEPT_FOR_IMPORT
    }
}
