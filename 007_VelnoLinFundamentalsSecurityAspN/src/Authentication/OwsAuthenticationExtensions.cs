using Microsoft.AspNetCore.Authentication;
using System;

namespace VelnoLin.Fundamentals.Security.AspNetCore.Authentication;

/// <summary>
/// Extension methods to aid with the authentication pipeline building.
/// </summary>
public static class OwsAuthenticationExtensions
{
    /// <summary>
    /// Configures authentication on the <see cref="AuthenticationBuilder"/> with <see cref="OwsAuthenticationHandler"/> using Default values.
    /// </summary>
    /// <param name="builder">Authentication builder to configure.</param>
    /// <returns>The authentication builder.</returns>
    public static AuthenticationBuilder AddOwsAuthentication(this AuthenticationBuilder builder) 
        => builder.AddOwsAuthentication("Bearer", _ => { });

    /// <summary>
    /// Configures authentication on the <see cref="AuthenticationBuilder"/> with <see cref="OwsAuthenticationHandler"/> for the specified scheme using Default options.
    /// </summary>
    /// <param name="builder">Authentication builder to configure.</param>
    /// <param name="authenticationScheme">A name of a scheme to apply the configuration to.</param>
    /// <returns>The authentication builder.</returns>
    public static AuthenticationBuilder AddOwsAuthentication(this AuthenticationBuilder builder, string authenticationScheme)
        => builder.AddOwsAuthentication(authenticationScheme, _ => { });

    /// <summary>
    /// Configures authentication on the <see cref="AuthenticationBuilder"/> with <see cref="OwsAuthenticationHandler"/> using Default values.
    /// </summary>
    /// <param name="builder">Authentication builder to configure.</param>
    /// <param name="configureOptions">Action to configure <see cref="OwsAuthenticationOptions"/>.</param>
    /// <returns>The authentication builder.</returns>
    public static AuthenticationBuilder AddOwsAuthentication(this AuthenticationBuilder builder, Action<OwsAuthenticationOptions> configureOptions)
        => builder.AddOwsAuthentication("Bearer", configureOptions);

    /// <summary>
    /// Configures authentication on the <see cref="AuthenticationBuilder"/> with <see cref="OwsAuthenticationHandler"/> with the specified <see cref="OwsAuthenticationOptions"/>.
    /// </summary>
    /// <param name="builder">Authentication builder to configure.</param>
    /// <param name="authenticationScheme">A name of a scheme to apply the configuration to.</param>
    /// <param name="configureOptions">Action to configure <see cref="OwsAuthenticationOptions"/>.</param>
    /// <returns>The authentication builder.</returns>
    public static AuthenticationBuilder AddOwsAuthentication(this AuthenticationBuilder builder, string authenticationScheme, Action<OwsAuthenticationOptions> configureOptions)
        => builder.AddScheme<OwsAuthenticationOptions, OwsAuthenticationHandler>(authenticationScheme, configureOptions);
}
