using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Business.Tests
{
    /// <summary>
    /// An interface stand-in whose named members (property getters as get_Name) return what the test
    /// gives; every other member returns the default of its type, and events accept any handler.
    /// </summary>
    internal sealed class ProxyFake<T> : RealProxy where T : class
    {
        private readonly Dictionary<string, Func<object[], object>> _members;

        private ProxyFake(Dictionary<string, Func<object[], object>> members) : base(typeof(T))
        {
            _members = members;
        }

        public static T Create(params (string Member, Func<object[], object> Result)[] members)
        {
            // ToDictionary throws on a duplicate member name.
            return (T)new ProxyFake<T>(members.ToDictionary(m => m.Member, m => m.Result)).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = (MethodInfo)call.MethodBase;
            try
            {
                // Members are matched by name only, so overloads share one entry.
                var result = _members.TryGetValue(method.Name, out var member) ? member(call.Args) : null;
                if (method.ReturnType == typeof(void))
                {
                    result = null;
                }
                else if (result == null && method.ReturnType.IsValueType)
                {
                    // A value-type return cannot be null, so an unset member or a null result
                    // gives the type's default, such as 0 or false.
                    result = Activator.CreateInstance(method.ReturnType);
                }

                // No out or ref arguments are passed back to the caller.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception exception)
            {
                // An exception thrown by a member function is rethrown to the caller of the
                // interface.
                return new ReturnMessage(exception, call);
            }
        }
    }
}
