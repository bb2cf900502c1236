/*
 * Adds and removes scenes; contravariance lets ISceneCap<Scene> serve as ISceneCap<DerivedScene>.
 */
namespace Evvovik.Quatato.Visualization
{
    public interface ISceneCap<in TScene>
    {
        void AddScene(TScene scene);
        void RemoveScene(TScene scene);
    }
}
