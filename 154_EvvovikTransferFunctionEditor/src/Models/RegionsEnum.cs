/*
 * Defines seven named material regions with consecutive integer values starting at zero.
 */
namespace Evvovik.TransferFunctionEditor.Models
{
    public enum RegionsEnum
    {
        Air = 0,
        Tissue = 1,
        Dentin = 2,
        Bone = 3,
        Enamel = 4,
        Metal = 5,
        Placeholder = 6
    }
}
