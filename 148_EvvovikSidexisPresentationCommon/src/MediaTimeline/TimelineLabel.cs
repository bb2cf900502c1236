/*
 * Keeps a label's colour and opacity as separate dependency properties and merges them into one
 * colour for a subclass's brush. When either property changes, OnPropertyChanged combines the RGB
 * of Color with Transparency as alpha and passes the result to the abstract SetBrushColor. Text
 * and PositionZ are plain field-backed virtual properties that raise no change notification.
 */
using System.Windows;
using System.Windows.Media;

using VelnoLin.Fundamentals.UI.Controls;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public abstract class TimelineLabel : ImagePresenterControlBase
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(TimelineLabel), new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TransparencyProperty = DependencyProperty.Register("Transparency", typeof(byte), typeof(TimelineLabel), new FrameworkPropertyMetadata((byte)255, FrameworkPropertyMetadataOptions.AffectsRender));

        protected const double MaxTextWidth = 3.0;

        protected const double MaxTextHeight = 0.6;

        private string _Text;

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public byte Transparency
        {
            get => (byte)GetValue(TransparencyProperty);
            set => SetValue(TransparencyProperty, value);
        }

        public virtual string Text
        {
            get 
            {
				return _Text;
			}
            set 
            {
				_Text = value;
			}
        }

		private double _PositionZ;

		public virtual double PositionZ
		{
			get
			{
				return _PositionZ;
			}
			set
			{
				_PositionZ = value;
			}
		}

		protected abstract void SetBrushColor(Color color);

		/// <summary>
		/// Default values raise no change, so SetBrushColor is not called until Color or
		/// Transparency is set.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == ColorProperty)
			{
				Color color = (Color)e.NewValue;
				// The alpha of Color is ignored. For example, red (255,0,0) with Transparency 128
				// gives ARGB (128,255,0,0).
				Color trans_color = new Color
				{
					A = Transparency,
					R = color.R, G = color.G, B = color.B
				};

				SetBrushColor(trans_color);
			}
			else if (e.Property == TransparencyProperty)
			{
				byte transparency = (byte)e.NewValue;
				// This mirrors the branch above: the new alpha comes from the event and the RGB
				// from the current Color, so either change produces the same combined colour.
				Color trans_color = new Color
				{
					A = transparency,
					R = Color.R, G = Color.G, B = Color.B
				};

				SetBrushColor(trans_color);
			}
		}
    }
}
