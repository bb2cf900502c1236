/*
 * Collects initialization exceptions in a mutable list that every constructor creates, so Errors
 * is never null. The single-exception constructor chains to the default one before it adds the
 * exception.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using System;
    using System.Collections.Generic;

    public class ModulesInitializedEventArgs
    {
        public ModulesInitializedEventArgs()
        {
            Errors = new List<Exception>();
        }

        public ModulesInitializedEventArgs(Exception exc)
            : this()
        {
            Errors.Add(exc);
        }

        public IList<Exception> Errors { get; }
    }
}
