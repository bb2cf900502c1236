/*
 * Converts user credentials between the DTO form and the infrastructure UserCredentials type,
 * asserting that the input is not null in both directions.
 */
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Tools.Assertions;
using Evvovik.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Extensions
{
    public static class UserCredentialsExtensions
    {
        public static UserCredentials ToUserCredentials(this UserCredentialsDto userCredentialsDto)
        {
            userCredentialsDto.AssertNotNull(nameof(userCredentialsDto));

            // A domain that is null, empty or whitespace only, such as "  ", selects the
            // constructor without a domain.
            return string.IsNullOrWhiteSpace(userCredentialsDto.Domain)
                ? new UserCredentials(userCredentialsDto.UserName, userCredentialsDto.Password)
                : new UserCredentials(userCredentialsDto.Domain, userCredentialsDto.UserName,
                    userCredentialsDto.Password);
        }

        public static UserCredentialsDto ToUserCredentialsDto(this UserCredentials userCredentials)
        {
            userCredentials.AssertNotNull(nameof(userCredentials));

            // Domain is copied exactly as it is, so a credential without a domain produces
            // whatever value its Domain property returns.
            return new UserCredentialsDto
            {
                Domain = userCredentials.Domain, UserName = userCredentials.UserName, Password = userCredentials.Password
            };
        }
    }
}
