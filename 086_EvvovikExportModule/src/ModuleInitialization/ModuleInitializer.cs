/*
 * Declares an internal static Initialize hook and a private initialized flag.
 */
namespace ModuleInitialization
{
	internal class ModuleInitializer
	{
		internal static void Initialize()
		{
		}

		private static bool initialized;
	}
}
