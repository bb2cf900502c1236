using System;

namespace VelnoLin.Business.Provisioning.StateData
{
    public static class StateDataExtensions
    {
        /// <summary>
        /// Returns the state data as the page's concrete type. Fails with a message naming both
        /// types when a page holds state data of another type (or none).
        /// </summary>
        public static T CastTo<T>(this IStateData stateData) where T : class, IStateData
        {
            if (stateData == null)
            {
                throw new ArgumentNullException(nameof(stateData), $"Expected state data of type '{typeof(T).Name}' but there is none.");
            }

            if (stateData is T typed)
            {
                return typed;
            }

            throw new InvalidCastException($"Expected state data of type '{typeof(T).Name}' but got '{stateData.GetType().Name}'.");
        }
    }
}
