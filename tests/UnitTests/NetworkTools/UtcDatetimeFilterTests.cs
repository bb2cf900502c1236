using System;
using System.Web.Http.Controllers;
using VelnoLin.Fundamentals.NetworkTools.Filters;
using Xunit;

namespace UnitTests.NetworkTools
{
    public class UtcDatetimeFilterTests
    {
        [Fact]
        public void DateTimeArgumentsBecomeUtcAndOthersStay()
        {
            var local = new DateTime(2024, 2, 29, 10, 30, 0, DateTimeKind.Local);
            var context = new HttpActionContext();
            context.ActionArguments["from"] = new DateTime(2024, 2, 29, 0, 0, 0, DateTimeKind.Utc);
            context.ActionArguments["to"] = local;
            context.ActionArguments["name"] = "x";

            new UtcDatetimeFilterAttribute().OnActionExecuting(context);

            var from = (DateTime)context.ActionArguments["from"];
            Assert.Equal(new DateTime(2024, 2, 29), from);
            Assert.Equal(DateTimeKind.Utc, from.Kind);
            var to = (DateTime)context.ActionArguments["to"];
            Assert.Equal(local.ToUniversalTime(), to);
            Assert.Equal(DateTimeKind.Utc, to.Kind);
            Assert.Equal("x", context.ActionArguments["name"]);
        }
    }
}
