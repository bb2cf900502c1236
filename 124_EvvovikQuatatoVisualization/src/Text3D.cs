using System.Windows.Media;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.Types;
// ReSharper disable ExplicitCallerInfoArgument

namespace Evvovik.Quatato.Visualization
{
	/// <summary>
	/// A model defining a flat 3d text that is rendered within 3d scenes.
	/// </summary>
	public class Text3D : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Fields are written only through CompareSetRaiseProperty, so listeners are notified only
		/// when a value actually changes.
		/// </summary>
		private ArgbColor _color;
		private double _size;
		private string _text;
		private Typeface _typeface;

		/// <summary>
		/// The foreground color of the text.
		/// </summary>
		public ArgbColor Color
		{
			get => _color;
			// The property name is passed explicitly, so renaming a property requires updating
			// this string or change notifications go out under the old name.
			set => CompareSetRaiseProperty(ref _color, value, "Color");
		}

		/// <summary>
		/// The size of the text.
		/// </summary>
		public double Size
		{
			get => _size;
			set => CompareSetRaiseProperty(ref _size, value, "Size");
		}

		/// <summary>
		/// The string to be rendered.
		/// </summary>
		public string Text
		{
			get => _text;
			set => CompareSetRaiseProperty(ref _text, value, "Text");
		}

		/// <summary>
		/// The <see cref="Typeface"/> defining the to be used characters.
		/// </summary>
		public Typeface Typeface
		{
			get => _typeface;
			set => CompareSetRaiseProperty(ref _typeface, value, "Typeface");
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public Text3D()
		{
			// Defaults give a visible result before any property is set: white text, size 10,
			// empty string and the Arial typeface.
			_color = new ArgbColor(Colors.White);
			_size = 10;
			// Text starts empty rather than null so renderers can measure it without a null check.
			_text = string.Empty;
			_typeface = new Typeface("Arial");
		}
	}
}
