using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// Global attribute to identify class in persistence.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class PersistenceIDAttribute : Attribute
    {
        private readonly string _id;

        /// <summary>
        /// Attribute needs ID-string to identify class.
        /// </summary>
        /// <param name="id">Uniqie id.</param>
        public PersistenceIDAttribute(string id)
        {
            // The ID is stored as given; uniqueness is enforced only when MFTypes registers the
            // instances.
            _id = id;
        }

        /// <summary>
        /// Class ID.
        /// </summary>
        public string ID
        {
            get { return _id; }
        }
    }
}
