using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;

namespace VelnoLin.Fundamentals.UI.Controls
{
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// Color picker with 360 degree circle picker
    /// </summary>    
    public class ColorPicker : Control
    {
        #region static constructor

        /// <summary>
        /// Determines if the color circle image of the template is used instead of the generated color circle
        /// </summary>
        readonly bool _useColorWheelImage;

        /// <summary>
        /// Dependency-property-registration for SelectedColor which holds the current color
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor",
                                        typeof(Color),
                                        typeof(ColorPicker),
                                        new PropertyMetadata(OnSelectedColorChanged));

        /// <summary>
        /// Dependency property for the confirm command
        /// </summary>
        public static readonly DependencyProperty ConfirmCommandProperty =
            DependencyProperty.Register("ConfirmCommand",
                                        typeof(ICommand),
                                        typeof(ColorPicker),
                                        new PropertyMetadata());

        /// <summary>
        /// Content of Apply button
        /// </summary>
        public static readonly DependencyProperty ApplyButtonContentProperty =
            DependencyProperty.Register("ApplyButtonContent",
                                        typeof(object),
                                        typeof(ColorPicker),
                                        new PropertyMetadata());

        /// <summary>
        /// Content of Cancel button
        /// </summary>
        public static readonly DependencyProperty CancelButtonContentProperty =
            DependencyProperty.Register("CancelButtonContent",
                                        typeof(object),
                                        typeof(ColorPicker),
                                        new PropertyMetadata());

        /// <summary>
        /// Dependency property to enable and disable the reset function. 
        /// </summary>
        public static readonly DependencyProperty IsResetableProperty =
            DependencyProperty.Register("IsResetable",
                                        typeof(bool),
                                        typeof(ColorPicker),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Dependency property for reset command
        /// </summary>
        public static readonly DependencyProperty ResetColorCommandProperty =
            DependencyProperty.Register("ResetColorCommand",
                                        typeof(ICommand),
                                        typeof(ColorPicker),
                                        new PropertyMetadata());

        /// <summary>
        /// Dependency property for cancel button
        /// </summary>
        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand",
                                        typeof(ICommand),
                                        typeof(ColorPicker),
                                        new PropertyMetadata());

        /// <summary>
        /// static ctor to register the input class handlers
        /// </summary>
        static ColorPicker()
        {
            // Class handlers run for every instance, so each picker gets mouse and touch input
            // without subscribing per instance. The static wrappers below only cast and forward to
            // the instance methods.
            EventManager.RegisterClassHandler(typeof(ColorPicker), MouseMoveEvent, new MouseEventHandler(HandleMouseMoveEvent));
            // Preview (tunneling) events reach the picker before its template children. That lets
            // a press on a wheel image be marked handled before the bubbling button-down starts.
            EventManager.RegisterClassHandler(typeof(ColorPicker), PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(HandleMouseLeftButtonUpEvent));
            EventManager.RegisterClassHandler(typeof(ColorPicker), PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleMouseLeftButtonDownEvent));
            // Touch moves are not gated by PickerIsClicked, so every touch move over the control
            // picks a color.
            EventManager.RegisterClassHandler(typeof(ColorPicker), TouchMoveEvent, new EventHandler<TouchEventArgs>(HandleTouchMoveEvent));
        }

        #endregion

        #region instancefields

        /// <summary>
        /// Size of the image (width/height)
        /// </summary>
        double _imageSize;

        /// <summary>
        /// Radius of the inner circle. (ImageSize / 4)
        /// </summary>
        double _radiusOfInnerCircle;

        /// <summary>
        /// Precalculated midpoint of the image. Used to calculate the vectors
        /// (ImageSize / 2, ImageSize / 2)
        /// </summary>
        Vector _midpoint = default;

        /// <summary>
        /// The image which contains the color circle
        /// </summary>
        Image _colorImage;

        bool _isValid = true;

        /// <summary>
        /// The canvas which hosts the color circle
        /// </summary>
        Canvas _canvas;

        /// <summary>
        /// The ellipse that marks where the color is positioned in the circle
        /// </summary>
        Ellipse _selectionCircle;

        /// <summary>
        /// The color circle image of the template
        /// </summary>
        Image _colorCircleImage;

        #endregion

        #region properties

        /// <summary>
        /// Gets/sets the command which should be invoked by Apply-Button
        /// </summary>
        public ICommand ConfirmCommand
        {
            get { return (ICommand)GetValue(ConfirmCommandProperty); }
            set { SetValue(ConfirmCommandProperty, value); }
        }

        /// <summary>
        /// Gets/sets the command which should be invoked by the cancel button
        /// </summary>
        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        /// <summary>
        /// Content of Apply button
        /// </summary>
        public object ApplyButtonContent
        {
            get { return GetValue(ApplyButtonContentProperty); }
            set { SetValue(ApplyButtonContentProperty, value); }
        }

        /// <summary>
        /// Content of Cancel button
        /// </summary>
        public object CancelButtonContent
        {
            get { return GetValue(CancelButtonContentProperty); }
            set { SetValue(CancelButtonContentProperty, value); }
        }

        /// <summary>
        /// Gets/sets the currently selected color of the class
        /// </summary>
        public System.Windows.Media.Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Gets/sets the reset command property
        /// </summary>
        public ICommand ResetColorCommand
        {
            get { return (ICommand)GetValue(ResetColorCommandProperty); }
            set { SetValue(ResetColorCommandProperty, value); }
        }

        /// <summary>
        /// Reset property. Determines if the picker can be reset with a special button. 
        /// </summary>
        public bool IsResetable
        {
            get { return (bool)GetValue(IsResetableProperty); }
            set
            {
                SetValue(IsResetableProperty, value);
            }

        }

        /// <summary>
        /// Determines if the user has clicked on the color-Canvas. Check if user can move the selection-circle
        /// </summary>
        bool _pickerIsClicked = false;

        /// <summary>
        /// Gets or sets is the user clicked on the colorpicker
        /// </summary>
        public bool PickerIsClicked
        {
            get
            {
                return _pickerIsClicked;
            }
            private set
            {
                _pickerIsClicked = value;
            }
        }

        /// <summary>
        /// Raised through the control's own PropertyChanged event rather than a dependency
        /// property, so bindings only see changes made through this setter.
        /// </summary>
        public bool IsValid
        {
            get => _isValid;
            private set
            {
                _isValid = value;
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        #endregion

        #region events

        /// <summary>
        /// PropertyChangedEventHandler for command bindings in viewmodel
        /// </summary>
        PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// PropertyChangedEvent
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add: the loop retries until CompareExchange confirms no other thread
            // replaced the handler list between the read and the swap.
            add
            {
                var save = propertyChanged;

                PropertyChangedEventHandler newPropChange;
                do
                {
                    save = propertyChanged;
                    newPropChange = (PropertyChangedEventHandler)Delegate.Combine(save, value);
                    newPropChange = Interlocked.CompareExchange(ref propertyChanged, newPropChange, save);
                } while (newPropChange != save);
            }

            // Same retry scheme as add. Removing a handler that was never added leaves the list
            // unchanged.
            remove
            {
                var save = propertyChanged;

                PropertyChangedEventHandler newPropChange;
                do
                {
                    save = propertyChanged;
                    newPropChange = (PropertyChangedEventHandler)Delegate.Remove(save, value);
                    newPropChange = Interlocked.CompareExchange(ref propertyChanged, newPropChange, save);
                } while (newPropChange != save);
            }
        }

        #endregion

        #region Events.handler methods - Touch, MouseMove, SelectedColorChanged

        /// <summary>
        /// RaisePropertyChanged Event
        /// </summary>
        /// <param name="propertyName"></param>
        public void RaisePropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Resolves the template parts and builds the color circle
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Missing template parts are replaced by detached elements, so later code never
            // dereferences null.
            _canvas = GetTemplateChild("PART_CanvImage") as Canvas ?? new Canvas();
            _selectionCircle = GetTemplateChild("PART_ellipsePixel") as Ellipse ?? new Ellipse();
            _colorCircleImage = (GetTemplateChild("PART_ColorImage") as Image) ?? new Image();

            // All wheel geometry comes from the canvas's declared Width, not ActualWidth, so the
            // template must set it. Example: Width 200 gives inner radius 50 and midpoint
            // (100,100).
            _imageSize = _canvas.Width;
            // The ring between this radius and half the size is the darkened band. With size 200,
            // the inner circle spans 0..50 and the ring 50..100.
            _radiusOfInnerCircle = _imageSize / 4;
            _midpoint = new Vector(_imageSize / 2, _imageSize / 2);

            // When the template image is used, no bitmap is generated and _colorImage stays unset.
            if (!_useColorWheelImage)
                FillCanvas();

            OnSelectedColorChanged(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// Handler for mouse move over color picker circle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void HandleMouseMoveEvent(object sender, object e)
        {
            var args = e as MouseEventArgs;
            var self = sender as ColorPicker;
            if (self == null) return;
            if (args == null) return;
            self.HandleMouseMove(sender, args);
        }

        /// <summary>
        /// Handles the mouse-left-button-up event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void HandleMouseLeftButtonUpEvent(object sender, object e)
        {
            // There is no args check here; HandleMouseLeftButtonUp returns on null.
            var args = e as MouseButtonEventArgs;
            var self = sender as ColorPicker;
            if (self == null) return;
            self.HandleMouseLeftButtonUp(sender, args);
        }

        /// <summary>
        /// Handles the mouse-left-button-down event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void HandleMouseLeftButtonDownEvent(object sender, object e)
        {
            if (e == null) return;
            var args = e as MouseButtonEventArgs;
            var self = sender as ColorPicker;
            if (self == null) return;
            self.HandleMouseLeftButtonDown(sender, args);
        }

        /// <summary>
        /// Handles the touch-move event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void HandleTouchMoveEvent(object sender, object e)
        {
            TouchEventArgs args;
            ColorPicker self = sender as ColorPicker;
            if (self == null)
                return;
            args = e as TouchEventArgs;
            if (args == null)
                return;
            self.HandleTouchMove(sender, args);
        }

        /// <summary>
        /// Moves the selection circle to the position of the new color
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnSelectedColorChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            // Direct cast: this callback is registered only for ColorPicker's own property, so d
            // is always a picker.
            var self = (ColorPicker)d;
            // While dragging, the marker already sits under the pointer. Re-placing it from the
            // color would move it to the HSV-derived point instead.
            if (self.PickerIsClicked)
                return;

            System.Windows.Vector position = self.GetVectorForColor(self.SelectedColor);
            if (self._selectionCircle == null)
                return;

            // Canvas.Left/Top set the ellipse's top-left corner, so half its size is subtracted to
            // center it on the point.
            self._selectionCircle.SetValue(Canvas.LeftProperty, position.X - self._selectionCircle.Width / 2);
            self._selectionCircle.SetValue(Canvas.TopProperty, position.Y - self._selectionCircle.Height / 2);
        }

        /// <summary>
        /// Handles the touch-move event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleTouchMove(object sender, TouchEventArgs e)
        {
            if (e == null)
                return;
            OnCanvasTouchMove(sender, e);
        }

        /// <summary>
        /// Handles the mouse event for mouse move
        /// </summary>
        void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (e == null)
                return;

            OnCanvasMouseMove(sender, e);
        }

        /// <summary>
        /// Handles the mouse-left-button-up event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e == null)
                return;
            CanvasMouseUp(sender, e);
        }

        /// <summary>
        /// Handles the mouse-left-button-down event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e == null)
                return;
            // The pressed element is compared by reference with the template image first, then the
            // generated image. Both branches start a drag the same way.
            Image image = e.OriginalSource as Image;
            if (_colorCircleImage == image)
            {
                CanvasMouseDown(this, e);
                return;
            }
            if (_colorImage == image)
            {
                CanvasMouseDown(this, e);
                return;
            }
        }

        /// <summary>
        /// Calculates the color with the given degree in the color circle
        /// </summary>
        /// <param name="degree">Degree in color circle</param>
        /// <param name="midPointToCurrentPixelLine">Pixel-Line which is used to calculate the color from midpoint. This 'radius' is important for the 'brightness'</param>
        byte GetColor(double degree, double midPointToCurrentPixelLine)
        {
            // h goes from 0 at the sector's reference direction to 1 at 60 degrees and beyond. l
            // is 1 at the midpoint and 0 at a quarter of the image size. The blend pulls toward 1
            // as l grows, so the center is white. Example with size 200: degree 30 and distance 25
            // give h 0.5, l 0.5, ret 0.75, byte 191.
            double h = Math.Min(60, Math.Abs(degree)) / 60;
            var l = 1 - Math.Abs((midPointToCurrentPixelLine / (_imageSize / 4)));
            double ret = h + l * (1 - h);

            // The cast truncates. Callers pass only distances within the inner radius, which keeps
            // ret in 0..1.
            return (byte)(ret * 255);
        }

        /// <summary>
        /// Sets the color of pixel x,y
        /// </summary>
        void SetPixel(System.Collections.Generic.IList<byte> pixelArray, int x, int y, byte r, byte g, byte b, int stride)
        {
            // Rgb24 uses three bytes per pixel. stride is the byte length of a row, so rows may
            // include padding. Example: x 10, y 2, stride 600 gives offset 630.
            int arrayOffset = x * 3 + y * stride;
            pixelArray[arrayOffset] = r;
            pixelArray[arrayOffset + 1] = g;
            pixelArray[arrayOffset + 2] = b;
        }

        /// <summary>
        /// Calculates the pixels from the color circle
        /// </summary>
        /// <param name="pixelArray">Array with the pixel values</param>
        /// <param name="stride">stride is the number of bytes per line.
        /// stride is negative when the physical layout in memory has the lines going from right-to-left instead of left-to-right. 
        /// https://connect.microsoft.com/VisualStudio/feedback/details/385214/writeablebitmap-stride-is-backwards
        /// </param>
        byte[] GetColorWheelArray(byte[] pixelArray, int stride)
        {
            System.Windows.Vector vector;
            double distance;
            byte alpha;
            byte r;
            byte g;
            byte z;

            // reference directions of the color sectors
            System.Windows.Vector vecHor = new System.Windows.Vector(_imageSize / 2, _imageSize / 4) - _midpoint;
            double offsetX = _radiusOfInnerCircle * Math.Sin(45);
            double offsetY = _radiusOfInnerCircle * Math.Cos(45);
            // vecRight and vecLeft mirror each other about the vertical axis through the midpoint.
            // vecHor points straight up, since screen y grows downward.
            System.Windows.Vector vecRight = new System.Windows.Vector(_midpoint.X + offsetX, _midpoint.Y + offsetY) - _midpoint;
            System.Windows.Vector vecLeft = new System.Windows.Vector(_midpoint.X - offsetX, _midpoint.Y + offsetY) - _midpoint;

            // inner circle
            for (int i = 0; i < _imageSize; i++)
            {
                for (int j = 0; j < _imageSize; j++)
                {
                    // i is the column (x) and j the row (y). Pixels beyond the inner radius are
                    // left for the second pass.
                    vector = new System.Windows.Vector(i, j) - _midpoint;
                    distance = vector.Length;

                    if (distance > _radiusOfInnerCircle)
                        continue;

                    // AngleBetween returns a signed angle in degrees. Swapping the arguments flips
                    // the sign, so each pair tests the two sides of one reference direction with a
                    // ">= 0" check.
                    double angleHorCurrent = System.Windows.Vector.AngleBetween(vecHor, vector);
                    double angleCurrentHor = System.Windows.Vector.AngleBetween(vector, vecHor);
                    double angleRightCurrent = System.Windows.Vector.AngleBetween(vecRight, vector);
                    double angleCurrentRight = System.Windows.Vector.AngleBetween(vector, vecRight);
                    double angleLeftCurrent = System.Windows.Vector.AngleBetween(vecLeft, vector);
                    double angleCurrentLeft = System.Windows.Vector.AngleBetween(vector, vecLeft);

                    // Each pixel starts white. Where sector ranges overlap at their edges (the 61
                    // and 62 bounds), a later test overwrites an earlier one, so the order of the
                    // six tests decides the boundary pixels.
                    r = 255;
                    g = 255;
                    z = 255;
                    // Despite its name, alpha is no transparency. It is the same center-to-edge
                    // falloff, 1 at the midpoint down to 0 at the inner radius, used as the third
                    // channel. With size 200, distance 25 gives 127.
                    alpha = (byte)(this.GetDistance(distance) * 255);

                    if (angleHorCurrent >= 0 && angleHorCurrent <= 61)
                    {
                        g = this.GetColor(angleHorCurrent, distance);
                        z = alpha;
                    }

                    if (angleCurrentHor >= 0 && angleCurrentHor <= 60)
                    {
                        g = alpha;
                        z = this.GetColor(angleCurrentHor, distance);
                    }

                    if (angleRightCurrent >= 0 && angleRightCurrent < 60)
                    {
                        r = alpha;
                        z = this.GetColor(angleRightCurrent, distance);
                    }

                    if (angleCurrentRight >= 0 && angleCurrentRight <= 61)
                    {
                        r = this.GetColor(angleCurrentRight, distance);
                        z = alpha;
                    }

                    if (angleLeftCurrent > 0 && angleLeftCurrent <= 62)
                    {
                        r = this.GetColor(angleLeftCurrent, distance);
                        g = alpha;
                    }

                    if (angleCurrentLeft > 0 && angleCurrentLeft < 60)
                    {
                        r = alpha;
                        g = this.GetColor(angleCurrentLeft, distance);
                    }

                    // z is written to the blue byte.
                    this.SetPixel(pixelArray, i, j, r, g, z, stride);
                }
            }

            // outer ring, darkened copy of the edge of the inner circle
            for (int i = 0; i < _imageSize; i++)
            {
                for (int j = 0; j < _imageSize; j++)
                {
                    vector = new System.Windows.Vector(i, j) - _midpoint;
                    distance = vector.Length;

                    // This pass must run after the inner circle is filled, because it reads pixels
                    // the first pass wrote. Corner pixels beyond half the size are never written
                    // and stay zero, which is black in Rgb24.
                    if (distance < _radiusOfInnerCircle || distance > _imageSize / 2)
                        continue;

                    System.Windows.Vector endPixel = vector;
                    double outerDistance = endPixel.Length - _radiusOfInnerCircle;

                    // The sample point lies on the same ray two pixels inside the inner edge.
                    // Truncating each coordinate moves it by less than the square root of 2, so
                    // the read stays inside the filled circle.
                    endPixel.Normalize();
                    endPixel = endPixel * (_radiusOfInnerCircle - 2);

                    System.Windows.Vector alphaStartPixel = _midpoint + endPixel;
                    // Same offset formula as SetPixel, with the sample coordinates truncated to
                    // whole pixels.
                    int alphaArrayOffset = (int)alphaStartPixel.X * 3 + (int)alphaStartPixel.Y * stride;

                    byte edgeR = pixelArray[alphaArrayOffset];
                    byte edgeG = pixelArray[alphaArrayOffset + 1];
                    byte edgeB = pixelArray[alphaArrayOffset + 2];

                    // factor falls linearly from 1 at the inner radius to 0 at half the image
                    // size. Example with size 200: distance 75 gives outerDistance 25 and factor
                    // 0.5, halving the edge color.
                    double factor = 1 - outerDistance / _radiusOfInnerCircle;

                    this.SetPixel(pixelArray, i, j, (byte)(factor * edgeR), (byte)(factor * edgeG), (byte)(factor * edgeB), stride);
                }
            }

            return pixelArray;
        }

        private double GetDistance(double midPointToCurrentPixelLine)
        {
            // Same falloff as l in GetColor: 1 at the midpoint, 0 at a quarter of the size,
            // negative beyond. The only caller passes distances within the inner radius.
            return 1 - Math.Abs((midPointToCurrentPixelLine / (_imageSize / 4)));
        }

        /// <summary>
        /// Converts a degree to radiant
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        double DegreeToRadiant(double angle)
        {
            return Math.PI * angle / 180;
        }

        /// <summary>
        /// Gets the pixel-position for a color
        /// </summary>
        System.Windows.Vector GetVectorForColor(System.Windows.Media.Color color)
        {
            double h;
            double s;
            double v;

            double x;
            double y;
            System.Windows.Vector vector;
            // Value is used only to detect black. Hue and saturation alone decide the position.
            ColorToHsv(color, out h, out s, out v);

            // Only the magnitudes of sine and cosine are kept here; the quadrant branches restore
            // the signs. Hue 0 points straight up, and hue grows clockwise on screen.
            x = Math.Abs(_radiusOfInnerCircle * Math.Sin(DegreeToRadiant(h)));
            y = Math.Abs(_radiusOfInnerCircle * Math.Cos(DegreeToRadiant(h)));
            vector = new System.Windows.Vector(x, y);
            // Normalizing and then scaling makes the length saturation times the inner radius.
            // Grays sit at the midpoint and full saturation on the inner edge. Example with size
            // 200: saturation 0.5 lands 25 pixels from the midpoint.
            vector.Normalize();
            vector *= s * _radiusOfInnerCircle;

            // Pure black, with hue, saturation and value all zero, is placed at a fixed point near
            // the top-left corner instead of the midpoint.
            if (h.Equals(0d) && s.Equals(0d) && v.Equals(0d))
                return new System.Windows.Vector(5, 5);

            // A boundary hue such as 90 takes the first matching branch. At 90 the vertical
            // component is zero, so both candidate branches give the same point.
            if (h >= 0 && h <= 90)
            {
                return new System.Windows.Vector(_midpoint.X + vector.X, _midpoint.Y - vector.Y);
            }
            else if (h >= 90 && h <= 180)
            {
                return new System.Windows.Vector(_midpoint.X + vector.X, _midpoint.Y + vector.Y);
            }
            else if (h >= 180 && h <= 270)
            {
                return new System.Windows.Vector(_midpoint.X - vector.X, _midpoint.Y + vector.Y);
            }
            else if (h >= 270 && h <= 360)
            {
                return new System.Windows.Vector(_midpoint.X - vector.X, _midpoint.Y - vector.Y);
            }
            return new System.Windows.Vector(0, 0);
        }

        /// <summary>
        /// Converts a given color to hsv
        /// </summary>
        void ColorToHsv(System.Windows.Media.Color color, out double hue, out double saturation, out double value)
        {
            byte max = Math.Max(color.R, Math.Max(color.G, color.B));
            byte min = Math.Min(color.R, Math.Min(color.G, color.B));
            // System.Drawing.Color supplies GetHue. Alpha does not affect hue, so 0 is passed.
            System.Drawing.Color colorForHue = System.Drawing.Color.FromArgb(0, color.R, color.G, color.B);
            hue = colorForHue.GetHue();
            // HSV saturation is 1 - min/max. Example: (200,100,50) gives 1 - 50/200 = 0.75. When
            // max is 0, the result is 0, which avoids a division by zero.
            saturation = (max == 0) ? 0 : 1d - (1d * min / max);
            value = max / 255d;
        }

        #region Fill Canvas
        /// <summary>
        /// Fills the canvas with the color circle
        /// </summary>
        void FillCanvas()
        {
            // The wheel needs a square canvas. An unset size is NaN, and NaN never equals itself,
            // so an unset size also fails this test.
            if (_canvas.Height != _canvas.Width)
                throw new System.IO.InvalidDataException();

            _colorImage = new Image();

            // Create a blank RGB24 pixel buffer.
            int stride = ((int)_imageSize * System.Windows.Media.PixelFormats.Rgb24.BitsPerPixel + 7) / 8;
            // Stride rounds bits up to whole bytes. At 24 bits per pixel, size 200 gives 600 bytes
            // per row. The new buffer is zeroed, so pixels neither pass writes are black.
            byte[] pixelArray = new byte[stride * (int)_imageSize];

            pixelArray = GetColorWheelArray(pixelArray, stride);

            // At 96 dpi, one bitmap pixel is one device-independent unit, so canvas coordinates
            // index pixels directly.
            var bmp = BitmapSource.Create((int)_imageSize, (int)_imageSize, 96, 96, PixelFormats.Rgb24, null, pixelArray, stride);

            _colorImage.Source = bmp;

            _canvas.Children.Add(_colorImage);
        }
        #endregion

        #region touch and mouse events

        /// <summary>
        /// Handles the move event of touch
        /// </summary>
        void OnCanvasTouchMove(object sender, TouchEventArgs e)
        {
            // Unlike mouse moves, touch moves need no prior press.
            ReactOnMoveEvent(e.GetTouchPoint(_canvas).Position);
        }

        /// <summary>
        /// Handles the mouse move events of the color circle
        /// </summary>
        void OnCanvasMouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves act only between a press on a wheel image and the next left-button
            // release.
            if (PickerIsClicked)
            {
                ReactOnMoveEvent(e.GetPosition(_canvas));
            }
        }

        /// <summary>
        /// Moves the selection circle to the given position and takes over the color below it
        /// </summary>
        /// <param name="cursorPosition"></param>
        void ReactOnMoveEvent(System.Windows.Point cursorPosition)
        {
            if (_useColorWheelImage)
            {
                // Points on or beyond the canvas edges are ignored. While the canvas is shown at
                // its declared size, this keeps the 1x1 crop inside the bitmap.
                if (cursorPosition.X >= _canvas.ActualWidth)
                    return;

                if (cursorPosition.X <= 0)
                    return;

                if (cursorPosition.Y >= _canvas.ActualHeight)
                    return;

                if (cursorPosition.Y <= 0)
                    return;

                CroppedBitmap cb;
                BitmapSource source;

                source = _colorCircleImage.Source as BitmapSource;
                if (source == null)
                    return;

                // The crop takes the single pixel under the pointer. The 4-byte buffer holds
                // either a 3- or 4-byte pixel.
                cb = new CroppedBitmap(source, new System.Windows.Int32Rect((int)cursorPosition.X, (int)cursorPosition.Y, 1, 1));
                byte[] pixel = new byte[4];

                cb.CopyPixels(pixel, 4, 0);

                _selectionCircle.SetValue(Canvas.LeftProperty, cursorPosition.X - _selectionCircle.Width / 2);
                _selectionCircle.SetValue(Canvas.TopProperty, cursorPosition.Y - _selectionCircle.Height / 2);

                _canvas.InvalidateVisual();

                // Bytes are read here as blue, green, red. Setting SelectedColor runs
                // OnSelectedColorChanged. While PickerIsClicked is false, that callback moves the
                // marker again to the point derived from the color.
                SelectedColor = System.Windows.Media.Color.FromRgb(pixel[2], pixel[1], pixel[0]);
            }
            else
            {
                if (cursorPosition.X >= _canvas.ActualWidth)
                    return;

                if (cursorPosition.X <= 0)
                    return;

                if (cursorPosition.Y >= _canvas.ActualHeight)
                    return;

                if (cursorPosition.Y <= 0)
                    return;

                CroppedBitmap cb;
                BitmapSource source;

                source = _colorImage.Source as BitmapSource;
                if (source == null)
                    return;

                cb = new CroppedBitmap(source, new System.Windows.Int32Rect((int)cursorPosition.X, (int)cursorPosition.Y, 1, 1));
                byte[] pixel = new byte[4];

                cb.CopyPixels(pixel, 4, 0);

                _selectionCircle.SetValue(Canvas.LeftProperty, cursorPosition.X - _selectionCircle.Width / 2);
                _selectionCircle.SetValue(Canvas.TopProperty, cursorPosition.Y - _selectionCircle.Height / 2);

                _canvas.InvalidateVisual();

                // The generated bitmap is Rgb24, so bytes come as red, green, blue. The same
                // OnSelectedColorChanged rule as above applies to touch moves.
                SelectedColor = System.Windows.Media.Color.FromRgb(pixel[0], pixel[1], pixel[2]);
            }
        }

        /// <summary>
        /// Handles the mouse-left-button-down event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CanvasMouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point mouseCords = e.GetPosition(_canvas);
            // The color is taken before PickerIsClicked is set. For the press itself, the marker
            // is therefore re-placed from the picked color.
            ReactOnMoveEvent(mouseCords);
            PickerIsClicked = true;
            CaptureMouse();
            // Marking the preview event handled stops the bubbling button-down from reaching the
            // elements under the pointer.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the mouse-left-button-up event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CanvasMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any left-button release delivered to the picker ends the drag, wherever the press
            // started.
            PickerIsClicked = false;
            ReleaseMouseCapture();
        }

        #endregion

        #endregion
    }
}
