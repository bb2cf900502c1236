using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace VelnoLin.Tools.Extensions.WebApi;

/// <summary>
/// Provides extensions methods for working with the dynamic addition 
/// of <see cref="Controller"/>'s.
/// </summary>
public static class MvcBuilderExtensions
{
    /// <summary>
    /// Adds a fixed list of controller types to the feature no matter which application parts are
    /// registered.
    /// </summary>
    private class CustomControllerFeatureProvider :
        IApplicationFeatureProvider<ControllerFeature>
    {
        private readonly IEnumerable<Type> _controllers;

        /// <summary>
        /// Creates a new instance of <see cref="CustomControllerFeatureProvider"/>.
        /// </summary>
        /// <param name="controllers">The controllers.</param>
        public CustomControllerFeatureProvider(IEnumerable<Type> controllers) =>
            this._controllers = controllers;

        /// <summary>
        /// Populate <see cref="ControllerFeature"/>.
        /// </summary>
        /// <param name="parts">The <see cref="ApplicationPart"/> collection.</param>
        /// <param name="feature">The <see cref="ControllerFeature"/> instance.</param>
        public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
        {
            // The stored sequence is enumerated each time the feature is populated, not at
            // registration, so later changes to it are seen.
            foreach (var type in _controllers.Select(type => type.GetTypeInfo()))
            {
                // Skips types already present, whether found in an application part or listed
                // twice, so each controller is registered once.
                if (!feature.Controllers.Contains(type))
                {
                    feature.Controllers.Add(type);
                }
            }
        }
    }

    public static IMvcBuilder AddControllers(this IMvcBuilder builder, IEnumerable<Type> controllers)
    {
        builder.ConfigureApplicationPartManager(appPartManager =>
        {
            // Runs in addition to the default providers, so controllers found by assembly scanning
            // are kept.
            appPartManager.FeatureProviders.Add(new CustomControllerFeatureProvider(controllers));
        });

        return builder;
    }

    /// <summary>
    /// Adds the specified assemblies as ApplicationParts instances.
    /// </summary>
    /// <param name="builder">The <see cref="IMvcBuilder"/>.</param>
    /// <param name="applicationParts">The assemblies to add as application parts.</param>
    public static IMvcBuilder AddApplicationParts(
        this IMvcBuilder builder,
        IEnumerable<Assembly> applicationParts)
    {
        // Each assembly becomes an application part, so its controllers are found by the normal
        // discovery.
        foreach (var assembly in applicationParts)
        {
            builder.AddApplicationPart(assembly);
        }

        return builder;
    }
}
