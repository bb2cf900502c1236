namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Describes a modification request to a specific spot in the DTO tree.
    /// </summary>
    public class ModificationRequest<TContext, TModification>
    {
        /// <summary>
        /// Both values are set once in the constructor and are never replaced afterwards.
        /// </summary>
        private readonly TContext _context;

        private readonly TModification _modification;

        /// <summary>
        /// Ctor
        /// </summary>
        public ModificationRequest(TContext context, TModification modification)
        {
            // Null is stored as given. No check is made here.
            _context = context;
            _modification = modification;
        }

        /// <summary>
        /// The modification request context. In the form of a DTO.
        /// </summary>
        public TContext Context
        {
            get => _context;
        }

        /// <summary>
        /// The new data to retrofit onto the <see cref="Context"/>
        /// </summary>
        public TModification Modification
        {
            get => _modification;
        }
    }
}
