using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

[assembly : AssemblyCompany("Example Vendor")]
[assembly : AssemblyCopyright("Copyright © Example Vendor")]
[assembly : AssemblyProduct("MediaManagementModule")]
[assembly : AssemblyTrademark("Evvovik Dental Systems")]
[assembly : ComVisible(false)]
[assembly : Guid("bb887eae-546e-4e48-8e7a-cdb923f9a395")]
[assembly : AssemblyTitle("Evvovik.MediaManagementModule")]
[assembly : AssemblyDescription("Evvovik")]
[assembly : AssemblyVersion("4.4.1.2")]
[assembly : NeutralResourcesLanguage("en-US")]
