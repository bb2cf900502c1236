/*
 * Keeps a registry of scene models, one for each pairing of a data item with a scene, and keeps it
 * complete whichever side is added first. Adding data builds a model for every known scene, and
 * adding a scene builds one for every known data item. Subclasses build the models through
 * OnCreateSceneModel. Removing data or a scene disposes the matching models and drops them from
 * the registry. Two derived forms narrow the data: one registers a single hidden empty item, and
 * the other keys models by a pair of objects held in a Tuple.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneCap<TScene, TSceneCapData, TSceneModel> : SceneCapBase<TScene> where TScene : Scene where TSceneCapData : class where TSceneModel : SceneModel<TScene>
    {
        /// <summary>
        /// Data items in the order they were added; each has an entry in m_SceneModels for as long
        /// as it stays here.
        /// </summary>
        protected List<TSceneCapData> m_Data;
        /// <summary>
        /// Maps each data item to the models built for it across all scenes.
        /// </summary>
        protected Dictionary<TSceneCapData, List<TSceneModel>> m_SceneModels;

        protected SceneCap()
        {
            m_Data = new List<TSceneCapData>();
            m_SceneModels = new Dictionary<TSceneCapData, List<TSceneModel>>();
        }

        /// <summary>
        /// Builds the model for one scene and data pair; CreateSceneModel stores the returned model
        /// under that data item.
        /// </summary>
        protected abstract TSceneModel OnCreateSceneModel(TScene scene, TSceneCapData data);

        public void AddData(TSceneCapData data)
        {
            // The duplicate check uses Equals, so for Tuple data two different tuples holding the
            // same pair also count as already added.
            if (m_Data.Contains(data))
                throw new InvalidOperationException("data was already added to scene model. (Type: " + data.GetType() + ")");

            m_Data.Add(data);
            // The empty list must exist before any model is built, because AddSceneModel reaches
            // it through the dictionary indexer, which throws for a missing key.
            m_SceneModels[data] = new List<TSceneModel>();
            foreach (TScene scene in m_Scenes)
            {
                CreateSceneModel(scene, data);
            }
        }

        public override void AddScene(TScene scene)
        {
            base.AddScene(scene);

            // Fills in the new scene's models for every data item already registered; data added
            // later reaches this scene through AddData.
            foreach (TSceneCapData data in m_Data)
            {
                CreateSceneModel(scene, data);
            }
        }

        public override void Activate()
        {
            // Activation is forwarded to every registered model across all data lists before the
            // flag is set.
            ForeachSceneModel(sceneModel => sceneModel.Activate());
            m_bActive = true;
        }

        public override void Deactivate()
        {
            ForeachSceneModel(sceneModel => sceneModel.Deactivate());
            m_bActive = false;
        }

        public TSceneModel GetSceneModel(TSceneCapData data, TScene scene)
        {
            // Indexes by data, so an unregistered data item throws KeyNotFoundException; a
            // registered one with no model for the scene gives null.
            return m_SceneModels[data].Where(vm => vm.Scene == scene).FirstOrDefault();
        }

        public IList<TSceneModel> GetSceneModels(TScene scene)
        {
            // Flattens every data item's list and keeps the models whose Scene equals the given
            // one; ToList returns a new list, so callers can change it without touching the
            // registry.
            return m_SceneModels.SelectMany(sceneModelList => sceneModelList.Value, (sceneModelList, sceneModel) => new { sceneModelList, sceneModel })
                .Where(c => c.sceneModel.Scene == scene)
                .Select(c => c.sceneModel).ToList();
        }

        public IList<TSceneModel> GetSceneModels(TSceneCapData data)
        {
            List<TSceneModel> sceneModelList = null;
            // Returns the stored list itself when the data is registered, so changes to it change
            // the registry; unknown data gets a fresh empty list.
            if (m_SceneModels.TryGetValue(data, out sceneModelList))
                return sceneModelList;
            else
                return new List<TSceneModel>();
        }

        public IList<TSceneModel> GetAllSceneModels()
        {
            IEnumerable<TSceneModel> allSceneModels = new List<TSceneModel>();
            foreach (List<TSceneModel> sceneModelList in m_SceneModels.Values)
            {
                allSceneModels = allSceneModels.Concat(sceneModelList);
            }

            // Concat only chains the lists lazily; ToList then builds a snapshot that is separate
            // from the stored lists.
            return allSceneModels.ToList();
        }

        public void RemoveAllData()
        {
            // Walks backwards because RemoveData removes each item from m_Data during the loop;
            // going forwards would skip every other item.
            for (int i = m_Data.Count - 1; i >= 0; i--)
            {
                RemoveData(m_Data[i]);
            }
        }

        public void RemoveData(TSceneCapData data)
        {
            if (!m_Data.Contains(data))
                throw new InvalidOperationException("data not contained in SceneModel");

            // This is the live list from the dictionary. Its models are disposed starting from the
            // end, then the whole entry and the data item are removed.
            var sceneModelList = GetSceneModels(data);
            for (int i = sceneModelList.Count - 1; i >= 0; i--)
            {
                sceneModelList[i].Dispose();
            }

            m_SceneModels.Remove(data);
            m_Data.Remove(data);
        }

        public override void RemoveScene(TScene scene)
        {
            // Collects a separate list first, so models can be taken out of the stored lists while
            // this one is iterated; each model leaves every list before it is disposed.
            var sceneModelList = GetSceneModels(scene);

            for (int i = sceneModelList.Count - 1; i >= 0; i--)
            {
                foreach (List<TSceneModel> list in m_SceneModels.Values)
                {
                    list.Remove(sceneModelList[i]);
                }

                sceneModelList[i].Dispose();
            }

            base.RemoveScene(scene);
        }

        protected void AddSceneModel(TSceneModel vm, TSceneCapData data)
        {
            m_SceneModels[data].Add(vm);
        }

        private void CreateSceneModel(TScene scene, TSceneCapData data)
        {
            var vm = OnCreateSceneModel(scene, data);
            AddSceneModel(vm, data);
        }

        private void ForeachSceneModel(Action<TSceneModel> action)
        {
            foreach (List<TSceneModel> list in m_SceneModels.Values)
            {
                foreach (TSceneModel sceneModel in list)
                {
                    action(sceneModel);
                }
            }
        }
    }

    /// <summary>
    /// Registers one hidden SceneCapDataEmpty item at construction, so each added scene gets a
    /// model from the parameterless OnCreateSceneModel. The data methods are hidden with new and
    /// throw, but a reference typed as the base class still reaches the base versions.
    /// </summary>
    public abstract class SceneCap<TScene, TSceneModel> : SceneCap<TScene, SceneCapDataEmpty, TSceneModel> where TScene : Scene where TSceneModel : SceneModel<TScene>
    {
        private SceneCapDataEmpty m_DataEmpty;

        public SceneCap()
        {
            m_DataEmpty = new SceneCapDataEmpty();
            base.AddData(m_DataEmpty);
        }

        public new void AddData(SceneCapDataEmpty data)
        {
            throw new NotSupportedException("Calling of AddData in this class is not allowed. Until a better design has been found, you will be getting this slight hint if you try.");
        }

        public TSceneModel GetSceneModel(TScene scene)
        {
            return GetSceneModel(m_DataEmpty, scene);
        }

        public new void RemoveAllData()
        {
            throw new NotSupportedException("Calling of RemoveAllData in this class is not allowed. Until a better design has been found, you will be getting this slight hint if you try.");
        }

        public new void RemoveData(SceneCapDataEmpty data)
        {
            throw new NotSupportedException("Calling of RemoveData in this class is not allowed. Until a better design has been found, you will be getting this slight hint if you try.");
        }

        protected abstract TSceneModel OnCreateSceneModel(TScene scene);

        protected sealed override TSceneModel OnCreateSceneModel(TScene scene, SceneCapDataEmpty data)
        {
            return OnCreateSceneModel(scene);
        }
    }

    /// <summary>
    /// Keys models by a pair of data objects packed into a Tuple; the sealed override unpacks the
    /// pair for the three-argument OnCreateSceneModel.
    /// </summary>
    public abstract class SceneCap<TScene, TSceneCapData1, TSceneCapData2, TSceneModel> : SceneCap<TScene, Tuple<TSceneCapData1, TSceneCapData2>, TSceneModel>
        where TScene : Scene
        where TSceneCapData1 : class
        where TSceneCapData2 : class
        where TSceneModel : SceneModel<TScene>
    {
        protected abstract TSceneModel OnCreateSceneModel(TScene scene, TSceneCapData1 data1, TSceneCapData2 data2);

        public void AddData(TSceneCapData1 data1, TSceneCapData2 data2)
        {
            var data = new Tuple<TSceneCapData1, TSceneCapData2>(data1, data2);
            AddData(data);
        }

        public void RemoveData(TSceneCapData1 data1, TSceneCapData2 data2)
        {
            // Matches both items by reference and removes only the first match. It returns at
            // once, so m_Data is not iterated again after being changed; with no match it does
            // nothing.
            foreach (Tuple<TSceneCapData1, TSceneCapData2> dataset in m_Data)
            {
                if (dataset.Item1 == data1 && dataset.Item2 == data2)
                {
                    RemoveData(dataset);
                    return;
                }
            }
        }

        private new void AddData(Tuple<TSceneCapData1, TSceneCapData2> data)
        {
            base.AddData(data);
        }

        private new void RemoveData(Tuple<TSceneCapData1, TSceneCapData2> data)
        {
            base.RemoveData(data);
        }

        protected sealed override TSceneModel OnCreateSceneModel(TScene scene, Tuple<TSceneCapData1, TSceneCapData2> dataset)
        {
            return OnCreateSceneModel(scene, dataset.Item1, dataset.Item2);
        }
    }
}
