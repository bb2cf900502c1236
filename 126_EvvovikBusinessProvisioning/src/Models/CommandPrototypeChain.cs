/*
 * Holds a sequence of command prototype types that callers can replace.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Models
{
    public class CommandPrototypeChain
    {
        public IEnumerable<Type> CommandPrototypes { get; set; }
    }
}
