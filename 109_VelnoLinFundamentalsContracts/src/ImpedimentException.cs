/*
 * Exception that carries a set of impediments with its message and keeps them through runtime
 * serialization, writing and reading them under one shared key.
 */
using System;
using System.Runtime.Serialization;

namespace VelnoLin.Fundamentals.Contracts
{
    [Serializable()]
    public class ImpedimentException : Exception
    {
        public ImpedimentSet Impediments { get; private set; }

        public ImpedimentException(string message, params Impediment[] impediments) : base(message)
        {
            // The params array is wrapped in a new set, so a call with no impediments still yields
            // an empty, non-null set.
            Impediments = new ImpedimentSet(impediments);
        }

        public ImpedimentException(string message, ImpedimentSet impediments) : base(message)
        {
            // The caller's set is stored by reference, so later additions to it show up here, and
            // a null set is kept as null.
            Impediments = impediments;
        }

        protected ImpedimentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The key must match the one GetObjectData writes, or deserialization fails to find
            // the impediments.
            Impediments = (ImpedimentSet)info.GetValue("Impediments", typeof(ImpedimentSet));
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Impediments", Impediments);
            base.GetObjectData(info, context);
        }
    }
}
