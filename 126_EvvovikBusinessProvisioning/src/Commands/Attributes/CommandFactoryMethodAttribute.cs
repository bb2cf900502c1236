/*
 * Data-free marker for methods; AllowMultiple lets one method carry it repeatedly.
 */
using System;

namespace Evvovik.Business.Provisioning.Commands.Attributes
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandFactoryMethodAttribute : Attribute
    {
    }
}
