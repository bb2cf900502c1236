/*
 * Gives each derived instance a fixed persistence ID, read once in the constructor from a
 * PersistenceIDAttribute on its runtime type.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// Reads id from the attribute.
    /// </summary>
    public abstract class PersistenceIDFromAttribute : IPersistableByString
    {
        private readonly string _id;

        protected PersistenceIDFromAttribute()
        {
            _id = this.RetrieveID();
        }

        public string PersistenceID
        {
            get { return _id; }
        }

        private string RetrieveID()
        {
            foreach (Attribute attr in Attribute.GetCustomAttributes(GetType()))
            {
                if (attr is PersistenceIDAttribute idAttr)
                {
                    return idAttr.ID;
                }
            }

            // Without the attribute, the full type name is used, so renaming or moving such a
            // class changes its stored ID.
            return GetType().ToString();
        }
    }
}
