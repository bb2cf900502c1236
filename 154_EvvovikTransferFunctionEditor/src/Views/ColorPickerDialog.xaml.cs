using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Evvovik.TransferFunctionEditor.ViewModels;
using System.Windows.Input;
using Evvovik.Sidexis.Common.Resources;

namespace Evvovik.TransferFunctionEditor.Views
{
    /// <summary>
    /// Interaktionslogik für ColorPickerDialog.xaml
    /// </summary>
    public partial class ColorPickerDialog
    {
        #region Members

        private Color _initialColor;
        private ColorPickViewModel _colorPickViewModel;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the original color if user cancel the dialog.
        /// </summary>
        public Color OriginalColor
        {
            get { return _initialColor; }
            private set { _initialColor = value; }
        }

        internal ColorPickViewModel ColorPickViewModel
        {
            get { return _colorPickViewModel; }
            set { _colorPickViewModel = value; }
        }

        #endregion

        #region Event Handling

        private void ButtonOK_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog and returns this value
            // to the caller.
            DialogResult = true;
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion

        #region Control Handling

        /// <summary>Updates the picked color.</summary>
        /// <param name="cursorPosition">The cursor position.</param>
        private void UpdatePickedColor(Point cursorPosition)
        {
            var cursorPositionVector = new Vector(cursorPosition.X, cursorPosition.Y);

            Color pickedColor;
            // The slider range 0..255 is scaled to the HSV value range 0..1. For example, 191.25
            // gives 0.75.
            var colorValue = _valueSlider.Value / 255;
            var pickedColorCanvas = GetColorForCanvasPosition(cursorPositionVector, colorValue, out var pickedPointOutOfBounds, out pickedColor);

            if (pickedPointOutOfBounds)
            {
                return;
            }

            // This stores the full-brightness colour, not the result. The slider handler reads hue
            // and saturation back from it.
            ColorPickViewModel.SelectionColor = pickedColor;

            //Update the position of the color picker ellipse.
            ColorPickViewModel.PickerXPos = cursorPositionVector.X - PickerEllipse.Width / 2;
            ColorPickViewModel.PickerYPos = cursorPositionVector.Y - PickerEllipse.Height / 2;

            ColorPickViewModel.ResultColor = pickedColorCanvas;
        }

        /// <summary>Updates the picked color value (brightness).</summary>
        /// <param name="pickedColor">The picked color.</param>
        /// <param name="value">The new color value defines the brightness.</param>
        private void UpdatePickedColorValue(Color pickedColor, double value)
        {
            //Convert RGB color to HSV color. value is not relevant for us at this point so we can store it in '_`' var.
            ARGBToHSV(pickedColor, out var hue, out var saturation, out _);

            //Convert new HSV color to RGB color. With new color-value we can update the result color.
            ColorPickViewModel.ResultColor = HSVToARGB(hue, saturation, value);
        }

        /// <summary>Handles the OnMouseDown event of the ColorPickerCanvas control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void ColorPickerCanvas_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only left-button presses pick a colour.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            //The cursor position within the color wheel (related to Top/Left of the image).
            var cursorPosition = e.GetPosition(ColorPickerCanvas);

            //Update the picked color depending on the new cursor position.
            UpdatePickedColor(cursorPosition);
        }

        /// <summary>Handles the OnMouseMove event of the ColorPickerCanvas control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void ColorPickerCanvas_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moving with the left button held drags the selection. Plain hovering does nothing.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            //The cursor position within the color wheel (related to Top/Left of the image).
            var cursorPosition = e.GetPosition(ColorPickerCanvas);

            //Update the picked color depending on the new cursor position.
            UpdatePickedColor(cursorPosition);
        }

        /// <summary>
        /// The current cursor position is based on the Top/Left corner of the canvas (which is (0/0)).
        /// This function calculates the delta (vector) relative to the center of the color wheel.
        /// The coordinate system is from Top to bottom and left to right.
        /// The length of the delta vector relative to the radius is the saturation. The angle between the x-axis and the delta vector
        /// is determined by the inverse sine and the quarter the vector is in; it is the hue.
        /// </summary>
        /// <param name="canvasPosition">The picked vector position.</param>
        /// <param name="value">The value for color brightness.</param>
        /// <param name="positionOutOfBounds">True if vector is out of colorwheel.</param>
        /// <param name="pickedColor">Color in the middle of color wheel.</param>
        /// <returns>
        /// Color for the new cursor position.
        /// </returns>
        private Color GetColorForCanvasPosition(Vector canvasPosition, double value, out bool positionOutOfBounds, out Color pickedColor)
        {
            //Default is black for ARGB (A = 255).
            Color col = Color.FromArgb(255, 0, 0, 0);

            //Radius.
            double width = (int)ColorPickerCanvas.Width / 2d;

            //Deltavector relative to the center of the color wheel.
            var deltaVector = new Vector(canvasPosition.X - width, canvasPosition.Y - width);

            //Calculate the length of the delta vector (Pythagoras).
            var length = deltaVector.Length;

            //Position outside of the color wheel.
            if (length > width)
            {
                pickedColor = Color.FromArgb(255, 0, 0, 0);
                positionOutOfBounds = true;
                return col;
            }

            // Within half a pixel of the centre, the angle is undefined and the saturation is near
            // zero, so the pick is treated as pure grey at the current brightness.
            if (length < 0.5)
            {
                byte c = (byte)(255 * value);
                pickedColor = Color.FromArgb(255, c, c, c);
                positionOutOfBounds = false;
                return pickedColor;
            }

            //Angle between the x-axis and the delta vector.
            var angleOfPickedColor = Math.Asin(Math.Abs(deltaVector.Y) / length) * (180.0 / Math.PI);

            //Map the angle to the quarter the delta vector is in.
            if (deltaVector.X < 0 && deltaVector.Y >= 0)
            {
                angleOfPickedColor = 180 - angleOfPickedColor;
            }
            else if (deltaVector.X <= 0 && deltaVector.Y < 0)
            {
                angleOfPickedColor += 180;
            }
            else if (deltaVector.X > 0 && deltaVector.Y < 0)
            {
                angleOfPickedColor = 360 - angleOfPickedColor;
            }

            //Always calculate in HSV only, because we need the color with brigtness 255 for image display.
            pickedColor = HSVToARGB(angleOfPickedColor, length / width, 1);

            col = HSVToARGB(angleOfPickedColor, length / width, value);
            positionOutOfBounds = false;

            return col;
        }

        #endregion

        #region Initialize

        private Vector InitializeColorPickerSettings(Color resultColor)
        {
            //Calculate the beginning positon of the picker-ellipse.
            ARGBToHSV(resultColor, out var hue, out var saturation, out var value);

            //Initialize the color picking dialog for outer dialog creation.
            ColorPickViewModel.SelectionColor = HSVToARGB(hue, saturation, 1);

            //Convert HSV value between 0 and 1 to value between 0 and 255.
            ColorPickViewModel.SelectionColorValue = 255 * value;

            // The wheel is redrawn at the colour's brightness so that it matches the slider value
            // set above.
            UpdateColorWheelForHSVValue((int)ColorPickerCanvas.Width, value);

            var radius = ColorPickerCanvas.Width / 2;
            var endAngle = DegreeToRadiant(hue);
            // This is the inverse of the wheel mapping. Because Y points downwards, hue 90 with
            // saturation 1 and radius 100 gives (0,100), and adding the centre gives (100,200),
            // the bottom middle. That pixel is also drawn with hue 90.
            var outX = radius * saturation * Math.Cos(endAngle);
            var outY = radius * saturation * Math.Sin(endAngle);

            var positionPicker = new Vector(outX, outY);

            return new Vector(radius, radius) + positionPicker;
        }

        #endregion

        #region Color Calculation

        /// <summary>Degrees to radiant.</summary>
        /// <param name="angle">The angle.</param>
        /// <returns>radiant.</returns>
        private double DegreeToRadiant(double angle)
        {
            return angle * (Math.PI / 180);
        }

        /// <summary>
        /// Converts ARGB color to HSV color.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="hue">The hue.</param>
        /// <param name="saturation">The saturation.</param>
        /// <param name="value">The value.</param>
        private void ARGBToHSV(Color color, out double hue, out double saturation, out double value)
        {
            //Convert color r,g,b values into h,s,l (specific form of fraction ==> between 0 and 1 including!)
            var r = ((double)color.R) / 255;
            var g = ((double)color.G) / 255;
            var b = ((double)color.B) / 255;

            var max = Math.Max(r, Math.Max(g, b));
            var min = Math.Min(r, Math.Min(g, b));
            var colorSpan = max - min;

            //free variable hue (for conversion problem ahead)
            double div;

            // A black colour has max 0. Saturation is set to 0 here to avoid dividing by zero.
            if (max == 0)
            {
                saturation = 0;
            }
            else
            {
                saturation = (max - min) / max;
            }

            // For greys colorSpan is 0, so the hue is fixed at 0 instead of dividing by it.
            if (max == min)
            {
                div = 0;
            }
            else if (max == r)
            {
                //(Cyclic) translation along the red (r) RGB-color axis so red/green works 0-60 degress;Green/blue 60-120 and Blue/red 120-180
                div = ((g - b) / colorSpan);
            }
            else if (max == g)
            {
                //(Cyclic) translation along the green (g) RGB-color axis so red/green works 0-60 degress;Green/blue 60-120 and Blue/red 120-180
                div = 2 + (b - r) / colorSpan;
            }
            else
            {
                //(Cyclic) translation along the blue (b) RGB-color axis so red/green works 0-60 degress;Green/blue 60-120 and Blue/red 120-180
                div = 4 + (r - g) / colorSpan;
            }

            // When red is the maximum and blue exceeds green, div lies between -1 and 0. For
            // example, -0.5 gives -30 degrees, which wraps to 330.
            if (div < 0)
            {
                //Eliminate negative part, because at no point the angle can be negative anyway.
                hue = 60 * div + 360;
            }
            else
            {
                hue = 60 * div;
            }

            value = max;
        }

        /// <summary>
        /// Converts HSV color to ARGB color.
        /// </summary>
        /// <param name="hue">The hue.</param>
        /// <param name="saturation">The saturation.</param>
        /// <param name="value">The value.</param>
        /// <returns>RGB color</returns>
        private Color HSVToARGB(double hue, double saturation, double value)
        {
            // Value is expected in 0..1. The byte casts truncate, so 0.5 gives 127.
            byte v = (byte)(255 * value);
            int i;
            double f;

            // Near-zero saturation makes hue irrelevant, so a grey is returned without the sector
            // calculation.
            if (saturation <= 0.0001)
            {
                v = (byte)(255 * value);
                return Color.FromArgb(255, v, v, v);
            }
            else
            {
                double h = hue / 60;
                // The sector is normally 0..5. A hue of exactly 360 gives 6, which is handled
                // together with 0 because both mean red.
                i = (int)Math.Floor(h);
                // f is the position inside the 60 degree sector. For example, hue 90 gives i = 1
                // and f = 0.5.
                f = h - i;
            }

            byte p = (byte)(255 * value * (1 - saturation));
            byte q = (byte)(255 * value * (1 - (saturation * f)));
            byte t = (byte)(255 * value * (1 - (saturation * (1 - f))));

            switch (i)
            {
                case 0:
                case 6:
                    return Color.FromArgb(255, v, t, p);
                case 1:
                    return Color.FromArgb(255, q, v, p);
                case 2:
                    return Color.FromArgb(255, p, v, t);
                case 3:
                    return Color.FromArgb(255, p, q, v);
                case 4:
                    return Color.FromArgb(255, t, p, v);
                case 5:
                    return Color.FromArgb(255, v, p, q);
            }

            // This is reached only for a hue outside 0..360, which yields a sector outside 0..6.
            return Color.FromArgb(255, 0, 0, 0);
        }

        private void ColorPickerDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            var resultVector = InitializeColorPickerSettings(_initialColor);

            // Canvas.Left/Top place the ellipse's top-left corner, so half its size (6 for a 12
            // wide marker) is subtracted to centre it on the point.
            ColorPickViewModel.PickerXPos = resultVector.X - PickerEllipse.Width / 2;
            ColorPickViewModel.PickerYPos = resultVector.Y - PickerEllipse.Height / 2;
        }

        #endregion

        /// <summary>
        /// The buffer is laid out row by row for Bgra32 at 4 bytes per pixel.
        /// </summary>
        private byte[] CreateHSVColorWheelImageData(int width, double hsvValue)
        {
            var height = width;

            //Get half of width and height.
            double halfWidth = width / 2.0;
            double halfHeight = height / 2.0;

            var bitmap = new byte[4 * width * height];

            //Loop through all y.
            for (var y = 0; y < height; y++)
            {
                //For ever row -> loop through all columns.
                for (var x = 0; x < width; x++)
                {
                    //Deltavector for hue determination.
                    var deltaVector = new Vector(x - halfWidth, y - halfHeight);

                    //Length of deltavector (relative to the radius it is the saturation).
                    var length = deltaVector.Length;

                    // For example, with width 200, pixel (3,2) starts at byte 4 * (3 + 400) =
                    // 1612.
                    var index = 4 * (x + y * width);

                    //Center of the color wheel => grey for the given value.
                    if (length <= 0.5)
                    {
                        // Bytes are in B, G, R, A order. For a grey, all three colour bytes are
                        // equal.
                        bitmap[index] = (byte)(255 * hsvValue);
                        bitmap[index + 1] = (byte)(255 * hsvValue);
                        bitmap[index + 2] = (byte)(255 * hsvValue);
                        bitmap[index + 3] = 255; //255 = Full Alpha = Nontransparent

                        continue;
                    }

                    //Outside range => fill transparent color.
                    if (length > halfWidth)
                    {
                        // Pixels outside the circle get alpha 0, so the square image shows only a
                        // round wheel.
                        bitmap[index] = 0;
                        bitmap[index + 1] = 0;
                        bitmap[index + 2] = 0;
                        bitmap[index + 3] = 0; //transparent color

                        continue;
                    }
                    else
                    {
                        //Angle between the x-axis and the delta vector.
                        var hue = Math.Asin(Math.Abs(deltaVector.Y) / length) * (180.0 / Math.PI);

                        if (deltaVector.X < 0 && deltaVector.Y >= 0)
                        {
                            //Color is in the bottom left quarter of the color wheel.
                            hue = 180 - hue;
                        }
                        else if (deltaVector.X <= 0 && deltaVector.Y < 0)
                        {
                            //Color is in the top left quarter of the color wheel.
                            hue = 180 + hue;
                        }
                        else if (deltaVector.X > 0 && deltaVector.Y < 0)
                        {
                            //Color is in the top right quarter of the color wheel.
                            hue = 360 - hue;
                        }

                        // The same hue mapping as the picker is used here, so a click lands on the
                        // colour drawn under the cursor.
                        var hueColor = HSVToARGB(hue, length / halfWidth, hsvValue);

                        // The colour is written in reversed order because the pixel format is
                        // Bgra32, not Argb.
                        bitmap[index] = hueColor.B;
                        bitmap[index + 1] = hueColor.G;
                        bitmap[index + 2] = hueColor.R;
                        bitmap[index + 3] = hueColor.A; // Full Alpha = Nontransparent
                    }
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Updates the color wheel for HSV value.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="hsvValue">The actual value for color value i.e. the brightness.</param>
        private void UpdateColorWheelForHSVValue(int width, double hsvValue)
        {
            var dpi = 96;

            var pixelData = CreateHSVColorWheelImageData(width, hsvValue);

            //Bytes per pixel for Bgra32.
            var bytesPerPixel = (32 + 7) / 8;

            //Stride is bytes per pixel times the number of pixels, aligned to 4 bytes.
            var stride = 4 * ((width * bytesPerPixel + 3) / 4);

            // The size, stride and buffer length must agree: the buffer holds stride * width bytes
            // (800 * 200).
            var bmp = BitmapSource.Create(width, width, dpi, dpi, PixelFormats.Bgra32, BitmapPalettes.WebPaletteTransparent, pixelData, stride);

            ColorWheelImage.Source = bmp;
        }

        /// <summary>
        /// Handles the OnValueChanged event of the _valueSlider control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Double}"/> instance containing the event data.</param>
        private void _valueSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The brightness is recombined with the stored full-brightness selection, and the
            // wheel is redrawn to the new value.
            var value = _valueSlider.Value / 255;

            //Update color box in the middle of the color wheel.
            UpdatePickedColorValue(ColorPickViewModel.SelectionColor, value);

            //Update color wheel.
            UpdateColorWheelForHSVValue((int)ColorPickerCanvas.Width, value);
        }

        /// <summary>
        /// Handles the OnMouseDown event of the _valueSlider control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void _valueSlider_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Slider)
            {
                var position = e.GetPosition(_valueSlider);
                // Pressing anywhere on the track jumps the value to the cursor's position. X runs
                // from 0 to ActualWidth and maps to 0..255. This is done in the preview event, so
                // it runs before the slider's own handling.
                double value = (position.X / _valueSlider.ActualWidth * 255);

                _valueSlider.Value = value;
            }
        }

        private void _resetButton_OnClick(object sender, RoutedEventArgs e)
        {
            // This re-centres the marker and resets the slider and wheel from the reset colour.
            var resultVector = InitializeColorPickerSettings(ColorPickViewModel.ResetColor);

            ColorPickViewModel.PickerXPos = resultVector.X - PickerEllipse.Width / 2;
            ColorPickViewModel.PickerYPos = resultVector.Y - PickerEllipse.Height / 2;

            // This is assigned last, so the result is exactly ResetColor rather than a value
            // recomputed from HSV with truncated bytes.
            ColorPickViewModel.ResultColor = ColorPickViewModel.ResetColor;
        }
    }
}
