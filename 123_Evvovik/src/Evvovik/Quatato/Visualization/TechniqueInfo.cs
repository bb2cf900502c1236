/*
 * Holds a mutable record of a technique's name, description, validity flag and pass count, and
 * ToString reports all four.
 */
using System.Runtime.InteropServices;



namespace Evvovik.Quatato.Visualization
{
	/// <summary>Class for consisting of description strings.</summary>
	public class TechniqueInfo
	{
		/// <summary>
		/// A new instance starts with an empty description, marked invalid, with zero passes.
		/// </summary>
		public TechniqueInfo(string name)
		{
			this._name = name;
			this._description = "";
			this._isValid = false;
			this._passes = 0;
		}
		public override string ToString()
		{
			// For example, new TechniqueInfo("Blur") formats as "TechniqueInfo 'Blur':
			// Description=, Valid=False, 0 Passes.".
			return string.Format("TechniqueInfo '{0}': Description={1}, Valid={2}, {3} Passes.", new object[]
			{
				this._name,
				this._description,
				this._isValid,
				this._passes
			});
		}
		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}
		public string Description
		{
			get
			{
				return this._description;
			}
			set
			{
				this._description = value;
			}
		}
		/// <summary>
		/// MarshalAs U1 makes the bool cross the interop boundary as a single byte.
		/// </summary>
		public bool IsValid { [return : global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] get { return this._isValid; } [param : global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] set { this._isValid = value; } }
		public int Passes
		{
			get
			{
				return this._passes;
			}
			set
			{
				this._passes = value;
			}
		}
        private string _name;
        private string _description;
        private bool _isValid;
        private int _passes;
	}
}
