namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Keeps UI resources (description sets, category infos...) per key; one resource of each
    /// type per key, so one key can hold e.g. both a category info and a description set.
    /// </summary>
    public interface IUiResourceRegistrar
    {
        /// <summary>Stores <paramref name="resource"/> under <paramref name="key"/>, replacing one of the same type.</summary>
        void Register(string key, object resource);

        /// <summary>The resource of type <typeparamref name="T"/> (or derived) stored under <paramref name="key"/>; null if none.</summary>
        T Get<T>(string key) where T : class;

        /// <summary>The description set of type <typeparamref name="T"/> stored under <paramref name="key"/>; null if none.</summary>
        T GetUiDescriptionSet<T>(string key) where T : UiDescriptionSet;
    }
}
