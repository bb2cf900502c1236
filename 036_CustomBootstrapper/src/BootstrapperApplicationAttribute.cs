using CustomBootstrapper;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// The Burn engine's managed host looks up this attribute to find the class it runs as the
// bootstrapper application.
[assembly: BootstrapperApplication(typeof(ViewerBootstrapperApplication))]
