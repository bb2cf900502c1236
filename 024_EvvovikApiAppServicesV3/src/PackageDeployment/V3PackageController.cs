/*
 * Serves deployment packages held by a server package manager over HTTP under v3/package. Clients
 * can list, download, upload and delete packages, each one addressed by its package name.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Common.PackageDeployment;
using Evvovik.Api.AppServices.V3.Types.PackageDeployment;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V3.PackageDeployment
{
    [RoutePrefix("v3/package")]
    public class V3PackageController : ApiController
    {
        private readonly IServerPackageManager _serverPackageManager;

        public V3PackageController(IServerPackageManager serverPackageManager)
        {
            _serverPackageManager = serverPackageManager;
        }

        [HttpGet]
        [Route("")]
        [ActionName("GetAll")]
        public PackageInfo[] GetAll()
        {
            // Copies only the name, description and version, so a listing never carries package
            // contents.
            return _serverPackageManager.Packages.Select(packageInfoInternal => new PackageInfo
            {
                PackageName        = packageInfoInternal.PackageName,
                ProductDescription = packageInfoInternal.ProductDescription,
                Version            = packageInfoInternal.Version
            }).ToArray();
        }

        [HttpGet]
        [Route("{packageName}")]
        [ActionName("Get")]
        public HttpResponseMessage Get(string packageName)
        {
            var package = _serverPackageManager.LoadPackage(packageName);
            // The package bytes are wrapped in a memory stream and sent with the zip media type
            // and the package's stored file name.
            return this.CreateResponse(new MemoryStream(package.PackageContent), "application/zip", package.FileName);
        }

        [HttpPut]
        [Route("{packageName}")]
        [ActionName("Upload")]
        public async Task Upload(string packageName)
        {
            // The whole request body is read into memory before SaveOrUpdatePackage receives it
            // for the given name.
            var content = await this.ReadBinaryContent();
            _serverPackageManager.SaveOrUpdatePackage(packageName, content);

            Ok();
        }

        [HttpDelete]
        [Route("{packageName}")]
        [ActionName("Delete")]
        public void Delete(string packageName)
        {
            // The result of TryDelete is not checked, so deleting an unknown name gets the same
            // response as deleting an existing one.
            _serverPackageManager.TryDelete(packageName);
        }
    }
}
