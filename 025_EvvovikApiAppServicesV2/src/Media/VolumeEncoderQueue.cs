/*
 * Runs encode delegates one at a time under a lock on the instance and forces a garbage collection
 * after each one.
 */
using System;

namespace Evvovik.Api.AppServices.V2.Media
{
    public class VolumeEncoderQueue
    {
        public T Encode<T>(Func<T> del)
        {
            lock (this)
            {
                var result = del();
                GC.Collect();

                return result;
            }
        }
    }
}
