/*
 * Holds a named grid layout setting, defaulting to one row by two columns.
 */
namespace Evvovik.Business.Imaging3D
{
	public class Imaging3DConfiguration
	{
		public Imaging3DConfiguration()
		{
			Rows = 1;
			Columns = 2;
			Name = "GalileosPanoramaCurves";
		}
		public string Name { get; set; }
		public int Rows { get; set; }
		public int Columns { get; set; }
	}
}
