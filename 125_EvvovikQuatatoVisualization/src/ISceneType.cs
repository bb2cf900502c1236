/*
 * Exposes one typed Scene; covariance lets ISceneType<DerivedScene> serve as ISceneType<Scene>.
 */
namespace Evvovik.Quatato.Visualization
{
    public interface ISceneType<out TScene> where TScene : Scene
    {
        TScene MyScene { get; }
    }
}
