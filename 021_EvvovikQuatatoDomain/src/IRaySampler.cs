/*
 * Returns the iteration ray for the integer coordinates x and y.
 */
using VelnoLin.Tools.CppCliLib;


namespace Evvovik.Quatato.Domain
{
    public interface IRaySampler {
        IterationVectorCLI GetIterationRay(int x, int y);
    }
}
