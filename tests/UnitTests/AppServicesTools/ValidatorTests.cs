using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Evvovik.Api.AppServicesTools.Validation;
using Xunit;

namespace UnitTests.AppServicesTools
{
    public class ValidatorTests
    {
        public class Registration
        {
            public string Name { get; set; }
            public string Url { get; set; }
            public string[] Tags { get; set; }
        }

        /// <summary>
        /// Every test below depends on exactly these rules: Name must hold non-blank text usable in
        /// a URI, Url may be null but otherwise must be absolute, and Tags must have 1 or 2
        /// entries.
        /// </summary>
        private static Validator<Registration> CreateValidator()
        {
            var validator = new Validator<Registration>();
            validator.StringProp(r => r.Name).NotNullOrWhitespace().IsCompatibleUriPart();
            validator.StringProp(r => r.Url).IsNullOrValidAbsoluteUri();
            validator.ArrayProp(r => r.Tags).ContainsAMinimumOf(1).ContainsAMaximumOf(2);
            return validator;
        }

        [Fact]
        public void AValidInstancePasses()
        {
            // A null Url passes because the rule only checks a non-null value.
            CreateValidator().Validate(new Registration { Name = "scanner", Url = null, Tags = new[] { "a" } }).ThrowHttpExceptionIfViolated();
        }

        [Fact]
        public async Task EveryViolationIsReportedInOneBadRequest()
        {
            // Each property breaks one rule at once, so this shows that validation collects every
            // violation instead of stopping at the first.
            var result = CreateValidator().Validate(new Registration { Name = " ", Url = "", Tags = new[] { "a", "b", "c" } });

            var exception = Assert.Throws<HttpResponseException>(() => result.ThrowHttpExceptionIfViolated());

            Assert.Equal(HttpStatusCode.BadRequest, exception.Response.StatusCode);
            var text = await exception.Response.Content.ReadAsStringAsync();
            Assert.Contains("'Registration.Name' must not be null or empty", text);
            Assert.Contains("'Registration.Url' is not an valid absolute URI", text);
            Assert.Contains("'Registration.Tags' must contain a maximum of 2 values", text);
        }

        [Fact]
        public async Task ANullArrayBreaksTheMinimum()
        {
            // Url is left null and passes, so the only expected failure is the null Tags array,
            // which counts as having fewer than one value.
            var result = CreateValidator().Validate(new Registration { Name = "x", Tags = null });

            var exception = Assert.Throws<HttpResponseException>(() => result.ThrowHttpExceptionIfViolated());
            Assert.Contains("'Registration.Tags' must contain at least 1 values", await exception.Response.Content.ReadAsStringAsync());
        }
    }
}
