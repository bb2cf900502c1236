using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// A configured list of files (&lt;add name="XG\SIDEXIS.INI"/&gt;).
    /// </summary>
    public class FileList : ConfigurationElementCollection, IEnumerable<FileListItem>
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new FileListItem();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Items are keyed by their name.
            return ((FileListItem)element).Name;
        }

        /// <summary>
        /// Hides the untyped enumerator, so foreach over a FileList yields FileListItem.
        /// </summary>
        public new IEnumerator<FileListItem> GetEnumerator()
        {
            var enumerator = base.GetEnumerator();
            while (enumerator.MoveNext())
            {
                yield return (FileListItem)enumerator.Current;
            }
        }

        public override string ToString()
        {
            // The cast picks the typed sequence. For items "a" and "b" this gives "a;b", and an
            // empty list gives an empty string.
            return string.Join(";", ((IEnumerable<FileListItem>)this).Select(item => item.Name));
        }
    }

    public class FileListItem : ConfigurationElement
    {
        /// <summary>
        /// Each item must have a name, which is its key.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name => (string)this["name"];
    }
}
