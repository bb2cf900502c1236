/*
 * Declares a class with no members or behavior of its own.
 */
namespace Evvovik.Quatato.Visualization
{
    public class SceneCapDataEmpty
    {
    }
}
