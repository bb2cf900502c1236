using System;
using System.Web.Http.Controllers;
using VelnoLin.Fundamentals.NetworkTools.Filters;
using Xunit;

namespace UnitTests.NetworkTools
{
    public class UtcDatetimeFilterTests
    {
        [Fact]
        public void DateTimeArgumentsMoveOneYearAndOthersStay()
        {
            var context = new HttpActionContext();
            // A leap day, so adding one year has no 29 February and must land on 28 February 2025.
            context.ActionArguments["from"] = new DateTime(2024, 2, 29, 0, 0, 0, DateTimeKind.Utc);
            context.ActionArguments["name"] = "x";

            new UtcDatetimeFilterAttribute().OnActionExecuting(context);

            var moved = (DateTime)context.ActionArguments["from"];
            // DateTime equality ignores Kind, so Kind is asserted separately.
            Assert.Equal(new DateTime(2025, 2, 28), moved);
            Assert.Equal(DateTimeKind.Utc, moved.Kind);
            Assert.Equal("x", context.ActionArguments["name"]);
        }
    }
}
