using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.Extensions.DependencyInjection;
using VelnoLin.Data.ChunkManagement.WebApi;
using VelnoLin.Data.DeviceManagement.V3;
using VelnoLin.Data.DeviceManagement.V3.Authentication;
using VelnoLin.Data.Environment.WebApi;
using VelnoLin.Data.FindingManagement.WebApi;
using VelnoLin.Data.OrderManagement.WebApi;
using VelnoLin.Data.PatientManagement.WebApi;
using VelnoLin.Data.MediaManagement.WebApi;
using VelnoLin.Data.UserManagement.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.MaintenanceService;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.WebApi.Diagnostics;

namespace SidexisRestService.WebHosting
{
    /// <summary>
    /// The server's web host (Kestrel): one address per service group (for "localhost" both loopback addresses). The data
    /// services' addresses serve the data controllers (at the root, as the data service clients call them, and under the
    /// group's path); the app services' addresses hand their requests to the Web API server of the registered facades.
    /// </summary>
    public static class RestServiceHost
    {
        public static IWebHost Create(IOwsContainer container, WebApiRegistrar registrar, IList<ServiceGroupAddress> groups, X509Certificate2 certificate)
        {
            var dataPorts = new HashSet<int>(groups.Where(g => g.IsDataServices).Select(g => g.Port));
            var dataPathBases = groups.Where(g => g.IsDataServices).Select(g => g.PathBase).Where(p => p.Length > 0).Distinct().ToList();
            var appServicesPath = groups.First(g => g.Name == ServiceGroupDescriptor.AppServicesGroupName).PathBase;
            var webApiBridge = new WebApiBridge(registrar.CreateServer(container, appServicesPath.Length == 0 ? "/" : appServicesPath));

            return new WebHostBuilder()
                .UseKestrel(options =>
                {
                    foreach (var group in groups.GroupBy(g => g.Port).Select(g => g.First()))
                    {
                        void Configure(ListenOptions listen)
                        {
                            if (group.IsHttps)
                            {
                                listen.ConnectionAdapters.Add(new TlsConnectionAdapter(certificate, group.Name == ServiceGroupAddress.DataServicesGroupName));
                            }
                        }

                        // "localhost" is both loopback addresses (clients may try either first).
                        if (string.Equals(group.Uri.Host, "localhost", StringComparison.OrdinalIgnoreCase))
                        {
                            options.ListenLocalhost(group.Port, Configure);
                        }
                        else
                        {
                            options.Listen(IPAddress.TryParse(group.Uri.Host, out var address) ? address : IPAddress.Any, group.Port, Configure);
                        }
                    }
                })
                .ConfigureServices(services =>
                {
                    services.AddSingleton(container.Resolve<ILoggerService>());
                    services.AddSingleton<IControllerActivator>(new ContainerControllerActivator(container));
                    // Version 2.2 lets action parameters take their binding source from model metadata, so a
                    // CancellationToken beside a [FromBody] parameter is not taken for a second body.
                    // Records that refer back to their owner (a descriptor's localizations) are written once.
                    services.AddMvc().SetCompatibilityVersion(CompatibilityVersion.Version_2_2)
                        .AddJsonOptions(options => options.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore)
                        .AddApplicationPart(typeof(UserDataServiceController).Assembly)
                        .AddApplicationPart(typeof(ChunkServiceController).Assembly)
                        .AddApplicationPart(typeof(EnvironmentInformationServiceController).Assembly)
                        .AddApplicationPart(typeof(MediaBaseDataServiceController).Assembly)
                        .AddApplicationPart(typeof(MaintenanceServiceController).Assembly)
                        .AddApplicationPart(typeof(PatientDataServiceController).Assembly)
                        .AddApplicationPart(typeof(OrderDataServiceController).Assembly)
                        .AddApplicationPart(typeof(FindingDataServiceController).Assembly)
                        .AddApplicationPart(typeof(ProvisioningServiceController).Assembly)
                        .AddApplicationPart(typeof(V3DeviceService).Assembly)
                        .AddApplicationPart(typeof(Evvovik.SystemHealth.ServerModule.SystemHealthController).Assembly)
                        .AddWebApiConventions()
                        .AddExceptionHandlerWithProblemDetails();
                    // The device service (V3) at "v{version:apiVersion}/...", for callers of its link scheme.
                    services.AddApiVersioning().AddAuthenticationCore(options => options.AddScheme<GaldedorLinkAuthenticationHandler>(GaldedorLinkAuthenticationHandler.SchemeName, null));
                })
                .Configure(app =>
                {
                    app.Use((context, next) =>
                    {
                        if (context.Features.Get<ITlsConnectionFeature>() != null)
                        {
                            context.Request.Scheme = "https";
                        }

                        return next();
                    });
                    app.MapWhen(context => !dataPorts.Contains(context.Connection.LocalPort), appServices => appServices.Run(webApiBridge.InvokeAsync));
                    foreach (var pathBase in dataPathBases)
                    {
                        app.UsePathBase(pathBase);
                    }

                    app.UseExceptionHandlerWithProblemDetails();
                    // 108's data service clients address the CRUD actions by the DTO's name with the key in the path
                    // ({X}DtoService/GetByKey/5); the controllers (011) answer at {X}DataService/{action}?key=5.
                    app.UseRewriter(new RewriteOptions()
                        .AddRewrite(@"^(\w+)DtoService/(GetByKey|Delete)/(-?\d+)$", "$1DataService/$2?key=$3", true)
                        .AddRewrite(@"^(\w+)DtoService/GetByGuid/([^/]+)$", "$1DataService/GetByGuid?guid=$2", true)
                        .AddRewrite(@"^(\w+)DtoService/GetAll/(\d+)/(\d+)$", "$1DataService/Get?pageIndex=$2&pageSize=$3", true)
                        .AddRewrite(@"^(\w+)DtoService/Save$", "$1DataService/Save", true));
                    app.UseMvc();
                })
                .Build();
        }
    }
}
