using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>Thread safe <see cref="IUiResourceRegistrar"/>.</summary>
    public class UiResourceRegistrar : IUiResourceRegistrar
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, List<object>> _resources = new Dictionary<string, List<object>>();

        public void Register(string key, object resource)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (resource == null)
            {
                throw new ArgumentNullException(nameof(resource));
            }

            lock (_lock)
            {
                if (!_resources.TryGetValue(key, out var resources))
                {
                    resources = new List<object>();
                    _resources.Add(key, resources);
                }

                // A key keeps one resource per exact runtime type: registering a second of the
                // same type replaces the first, while a derived or unrelated type is kept beside
                // it.
                resources.RemoveAll(existing => existing.GetType() == resource.GetType());
                resources.Add(resource);
            }
        }

        public T Get<T>(string key) where T : class
        {
            if (key == null)
            {
                return null;
            }

            lock (_lock)
            {
                // OfType also matches derived types and interfaces, so when several resources
                // under the key fit T, the one registered last wins. A null or unknown key gives
                // null.
                return _resources.TryGetValue(key, out var resources) ? resources.OfType<T>().LastOrDefault() : null;
            }
        }

        public T GetUiDescriptionSet<T>(string key) where T : UiDescriptionSet
        {
            return Get<T>(key);
        }
    }
}
