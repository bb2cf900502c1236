namespace VelnoLin.Tools.Context
{
    /// <summary>
    /// Layout contexts shared by the modules that dock views beside the media session.
    /// </summary>
    public static class DefaultContexts
    {
        /// <summary>
        /// The dock area that belongs to the media session, where the session gallery stands too.
        /// </summary>
        public static ContextCategory PersistedSessionContext => ContextCategory.Gallery3;
    }
}
