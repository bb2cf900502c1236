using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Assertions;
using Xunit;

namespace Tools.Tests
{
    public class AssertionTests
    {
        [Fact]
        public void NotNull_ThrowsAssertionExceptionNamingTheValue()
        {
            // The message names the value that was null.
            var exception = Assert.Throws<AssertionException>(() => Assertion.NotNull(null, "settings"));
            Assert.Contains("settings", exception.Message);

            Assertion.NotNull(new object(), "settings");
        }

        [Fact]
        public void NotNull_WithLambda_NamesTheCapturedVariable()
        {
            string response = null;
            // The name is read from the lambda, so it is the captured variable's name.
            var exception = Assert.Throws<AssertionException>(() => Assertion.NotNull(response, () => response));
            Assert.Contains("response", exception.Message);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData(" \t")]
        public void NotNullOrWhiteSpace_RejectsNullEmptyAndBlank(string value)
        {
            Assert.Throws<AssertionException>(() => Assertion.NotNullOrWhiteSpace(value, "roleName"));
        }

        [Fact]
        public void NotNullOrEmpty_AcceptsWhiteSpaceButRejectsEmpty()
        {
            // NotNullOrEmpty accepts a single space; only NotNullOrWhiteSpace rejects blank text.
            Assertion.NotNullOrEmpty(" ", "virtualPath");
            Assertion.NotNullOrWhiteSpace("a", "roleName");
            Assert.Throws<AssertionException>(() => Assertion.NotNullOrEmpty(string.Empty, "virtualPath"));
        }

        [Fact]
        public void IsTrue_ThrowsWithTheGivenMessageOnlyWhenFalse()
        {
            // The message is used only when the condition is false.
            Assertion.IsTrue(true, "never shown");
            var exception = Assert.Throws<AssertionException>(() => Assertion.IsTrue(false, "The pageSize must not be negative."));
            Assert.Contains("The pageSize must not be negative.", exception.Message);
            // AssertionException derives from OwsBaseException, so handlers for that base also
            // catch it.
            Assert.IsAssignableFrom<OwsBaseException>(exception);
        }

        [Fact]
        public void ArgumentAssert_NotEmptyGuid_ThrowsArgumentExceptionForEmptyGuid()
        {
            ArgumentAssert.NotEmptyGuid(Guid.NewGuid(), "guid");
            var exception = Assert.Throws<ArgumentException>(() => ArgumentAssert.NotEmptyGuid(Guid.Empty, "guid"));
            Assert.Equal("guid", exception.ParamName);
        }

        [Fact]
        public void ArgumentAssert_InRange_ThrowsOutOfRangeWithTheValue()
        {
            // The first argument is the condition; the value and the message matter only when it
            // is false.
            ArgumentAssert.InRange(true, 3, "pageIndex", "Invalid page index");
            var exception = Assert.Throws<ArgumentOutOfRangeException>(() => ArgumentAssert.InRange(false, -1, "pageIndex", "Invalid page index"));
            Assert.Equal("pageIndex", exception.ParamName);
            // ActualValue carries the rejected value, here -1.
            Assert.Equal(-1, exception.ActualValue);
        }

        [Fact]
        public void OwsInvalidValueException_ReadsTheValueNameFromTheLambda()
        {
            object image = null;
            // ValueName comes from the lambda's body, not from the value, which is null here.
            var exception = new OwsInvalidValueException(() => image, image, "The image data is null!");
            Assert.Equal("image", exception.ValueName);
            Assert.Contains("The image data is null!", exception.Message);
        }
    }
}
