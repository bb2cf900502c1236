using System.Windows;
using System.Windows.Media;

namespace Evvovik.Quatato.Utilities
{
  /// <summary>
  /// Describes basic information about how pixel data will look like. This
  /// header does not copy any pixel data. It just specifies how read pixel data will be interpreted.
  /// The data is interpreted as rows of pixels. Each row is pixelWidth long. rows may have a padding so that
  /// each row is a multiple of some bytes large.
  ///
  /// </summary>
  public class RasterImageHeader
  {
    private readonly int _pixelWidth;
    private readonly int _pixelHeight;
    private readonly PixelFormat _format;
    private readonly int _stride;
    private readonly double? _physicalPixelSizeX;
    private readonly double? _physicalPixelSizeY;

    public int PixelWidth
    {
      get { return _pixelWidth; }
    }

    public int PixelHeight
    {
      get { return _pixelHeight; }
    }

    public PixelFormat Format
    {
      get { return _format; }
    }

    /// <summary>
    /// stride describes the number of bytes separate the beginning of consecutive rows
    /// in a raw pixel data byte array.
    /// </summary>
    public int Stride
    {
      get { return _stride; }
    }

    public double? PhysicalPixelSizeX
    {
      get { return _physicalPixelSizeX; }
    }

    /// <summary>
    /// Could be substituted by 1 if this info is missing
    /// </summary>
    public double PixelSizeX
    {
      get
      {
        // An unknown size counts as one unit per pixel, so the extent then equals the pixel
        // counts.
        if (!_physicalPixelSizeX.HasValue) return 1;
        return _physicalPixelSizeX.Value;
      }
    }

    public double? PhysicalPixelSizeY
    {
      get { return _physicalPixelSizeY; }
    }

    public double PixelSizeY
    {
      get
      {
        if (!_physicalPixelSizeY.HasValue) return 1;
        return _physicalPixelSizeY.Value;
      }
    }

    /// <summary>
    /// Width and Height in pixel. Could be approximated by 1 x 1 if physical information
    /// is missing.
    /// </summary>
    public Rect Extent
    {
      // For example, 200 x 100 pixels at 0.5 units per pixel give the rect (-50, -25, 100, 50).
      get
      {
        // The size accessors are used here, never the nullable fields, so a missing size falls
        // back to 1 and never yields an empty or NaN rect.
        double width = PixelSizeX*PixelWidth;
        double height = PixelSizeY*PixelHeight;

        // Rect extent centered around (0,0) that has meaningful width and height
        // because we do not know where to draw this image if we don't have
        // information about the physical pixel sizes
        return new Rect(-width/2.0, -height/2.0, width, height);
      }
    }

    /// <param name="pixelWidth">Width of the image in pixels</param>
    /// <param name="pixelHeight">Height of the imge in pixels</param>
    /// <param name="format">PixelFormat of the image</param>
    /// <param name="physicalPixelSizeX">Physical pixel x size in same unit as position coordinate.
    /// Use 1 physical pixel as its own reference size and set physicalPixelSizeX equal to null. Can be used
    /// if physical size information is missing.
    /// </param>
    /// <param name="stride">Number of bytes of a row of pixels given in pixel data file. Each row could
    ///  be padded with additional data for faster access.</param>
    public RasterImageHeader(int pixelWidth, int pixelHeight, PixelFormat format, double? physicalPixelSizeX, double? physicalPixelSizeY, int stride)
    {
      // Null means the physical size is unknown, so zero or negative sizes are rejected rather
      // than being used to signal that.
      Assertion.Assert(physicalPixelSizeX == null || physicalPixelSizeX > 0,
        "PhysicalPixelSizeX cannot be set <= 0, use null to indicate missing information");

      Assertion.Assert(physicalPixelSizeY == null || physicalPixelSizeY > 0,
        "PhysicalPixelSizeY cannot be set <= 0, use null to indicate missing information");

      // Minimum row size in bytes, rounded up to whole bytes. For example, 10 pixels at 1 bit give
      // (10+7)/8 = 2, and 3 pixels at 24 bits give 9. Padding beyond this is allowed. A very large
      // width times bits per pixel can overflow int here.
      Assertion.Assert(stride >= (pixelWidth*format.BitsPerPixel + 7)/8, "Stride of provided header is " + stride + ", but header width and bitsPerPixel imply that stride must be larger.");

      _pixelWidth = pixelWidth;
      _pixelHeight = pixelHeight;
      _format = format;
      _physicalPixelSizeX = physicalPixelSizeX;
      _physicalPixelSizeY = physicalPixelSizeY;
      _stride = stride;
    }

    /// <summary>
    /// Does nothing. For serialization purposes only.
    /// </summary>
    private RasterImageHeader()
    {
    }
  }
}
