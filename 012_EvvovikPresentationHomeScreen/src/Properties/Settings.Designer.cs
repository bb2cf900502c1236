using System.CodeDom.Compiler;



namespace Evvovik.Presentation.HomeScreen.Properties
{

	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
	internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
	{

		public static Settings Default
		{
			get
			{
				return defaultInstance;
			}
		}
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
		
	}
}
