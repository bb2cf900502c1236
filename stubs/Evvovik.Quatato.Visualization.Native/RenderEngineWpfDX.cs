// Stand-in for the DirectX render engine of part 123 (Evvovik.Quatato.Visualization.Native, decompiled
// C++/CLI over DirectX, not rebuilt here), as the WPF render device of part 121 creates it. No Direct3D
// device stands behind it: each frame is drawn with WPF drawing primitives into a drawing, points are
// mapped with the scene's camera, and the last frame is what RenderToBitmapSource returns. The D3DImage
// is only kept; nothing is presented through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Rendering;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Visualization;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization.DX
{
    public class RenderEngineWpfDX : RenderEngine
    {
        private const int MaxTextureSize = 8192;

        private readonly D3DImage _image;
        private CompiledCamera _camera;
        private DrawingGroup _frame;
        private DrawingContext _context;
        private DrawingGroup _lastFrame = new DrawingGroup();

        public RenderEngineWpfDX(IRenderDevice device, D3DImage image)
            : base(device)
        {
            _image = image;
        }

        /// <summary>The image the device shows; the stand-in presents nothing through it.</summary>
        public D3DImage Image => _image;

        /// <summary>The drawing of the last finished frame.</summary>
        public Drawing LastFrame => _lastFrame;

        public override void Render()
        {
            if (Scene == null)
                return;
            using (var token = GetExclusiveAccess())
            {
                if (!BeginRendering(token, false))
                    return;
                Scene.DefaultRenderTargetGroup.Render();
                FinishRendering(token);
                PostFinishRendering(token, true);
            }
        }

        public override BitmapSource RenderToBitmapSource(IRenderEngineLock lockToken, Vector screenOffset)
        {
            var size = FramebufferSize();
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.PushTransform(new TranslateTransform(-screenOffset.X, -screenOffset.Y));
                context.DrawDrawing(_lastFrame);
                context.Pop();
            }
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)size.Width), Math.Max(1, (int)size.Height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        public override Texture2D CreateTexture2D()
        {
            return new TextureBitmap2D();
        }

        public override Point3D FramebufferToWorld(Point3D viewportCoord)
        {
            var size = FramebufferSize();
            var ndc = new Point3D(viewportCoord.X / size.Width * 2 - 1, 1 - viewportCoord.Y / size.Height * 2, viewportCoord.Z);
            var inverse = ViewProjection();
            inverse.Invert();
            return inverse.Transform(ndc);
        }

        public override Point3D OrthographicClipSpacePositionToWorld(Point3D point3D, Matrix3D orthoProj)
        {
            var inverse = Matrix3D.Multiply(View(), orthoProj);
            inverse.Invert();
            return inverse.Transform(point3D);
        }

        public override Point3D WorldToOrthographicClipSpace(Point3D worldPos, Matrix3D orthoProj)
        {
            return Matrix3D.Multiply(View(), orthoProj).Transform(worldPos);
        }

        public override Point3D WorldToFramebuffer(Point3D worldCoord)
        {
            var size = FramebufferSize();
            var ndc = ViewProjection().Transform(worldCoord);
            return new Point3D((ndc.X + 1) / 2 * size.Width, (1 - ndc.Y) / 2 * size.Height, ndc.Z);
        }

        public override void RenderFilledCircle(Point3D center, Pen pen)
        {
            _context?.DrawEllipse(Brush(pen), null, ToScreen(center), pen.Thickness, pen.Thickness);
        }

        public override void RenderFilledQuadrangle(Point3D center, Pen pen)
        {
            var c = ToScreen(center);
            _context?.DrawRectangle(Brush(pen), null, new Rect(c.X - pen.Thickness, c.Y - pen.Thickness, 2 * pen.Thickness, 2 * pen.Thickness));
        }

        public override void RenderScreenFilledQuadrangle(Point3D center, Pen pen)
        {
            _context?.DrawRectangle(Brush(pen), null, new Rect(center.X - pen.Thickness, center.Y - pen.Thickness, 2 * pen.Thickness, 2 * pen.Thickness));
        }

        public override void RenderLine(Point3D start, Point3D end, Pen pen)
        {
            _context?.DrawLine(WpfPen(pen), ToScreen(start), ToScreen(end));
        }

        public override void RenderLine(Point start, Point end, Pen pen)
        {
            _context?.DrawLine(WpfPen(pen), start, end);
        }

        public override void RenderLineSet(LineSetCLI lineset, Pen pen, Matrix3D modelToWorld)
        {
            for (var i = 0; i < lineset.LineCount; i++)
            {
                lineset.GetLine(i, out var start, out var end);
                RenderLine(modelToWorld.Transform(start), modelToWorld.Transform(end), pen);
            }
        }

        public override void RenderPolygon(PolygonCliFloat polygon, Pen pen, Matrix3D modelToWorld, RenderModes3D renderMode)
        {
            if (_context == null || polygon.Vertices.Count < 2)
                return;
            var points = polygon.Vertices.Select(v => ToScreen(modelToWorld.Transform(v))).ToList();
            var geometry = new StreamGeometry();
            using (var g = geometry.Open())
            {
                g.BeginFigure(points[0], true, true);
                g.PolyLineTo(points.Skip(1).ToList(), true, false);
            }
            _context.DrawGeometry(Brush(pen), null, geometry);
        }

        public override void RenderLines(IList<Point3D> points, LineRenderMode mode, Pen pen)
        {
            RenderLines(points.Select(ToScreen).ToList(), mode, pen);
        }

        public override void RenderLines(IList<Point> points, LineRenderMode mode, Pen pen)
        {
            if (_context == null)
                return;
            var wpfPen = WpfPen(pen);
            switch (mode)
            {
                case LineRenderMode.PointList:
                    foreach (var p in points)
                        _context.DrawEllipse(wpfPen.Brush, null, p, pen.Thickness / 2, pen.Thickness / 2);
                    break;
                case LineRenderMode.LineStrip:
                    for (var i = 1; i < points.Count; i++)
                        _context.DrawLine(wpfPen, points[i - 1], points[i]);
                    break;
                default:
                    for (var i = 1; i < points.Count; i += 2)
                        _context.DrawLine(wpfPen, points[i - 1], points[i]);
                    break;
            }
        }

        public override void RenderPoints(IList<Point3D> points, Pen pen)
        {
            RenderLines(points, LineRenderMode.PointList, pen);
        }

        public override void RenderText(string text, Point pos, Typeface typeface, double size, ArgbColor color)
        {
            _context?.DrawText(Text(text, typeface, size, color, 0), pos);
        }

        public override void RenderText(string text, Point pos, Typeface typeface, double size, ArgbColor color, Matrix3D transformation)
        {
            var p = transformation.Transform(new Point3D(pos.X, pos.Y, 0));
            RenderText(text, new Point(p.X, p.Y), typeface, size, color);
        }

        public override void RenderText(string text, Rect rect, Typeface typeface, double size, ArgbColor color, Matrix3D transformation)
        {
            var p = transformation.Transform(new Point3D(rect.X, rect.Y, 0));
            _context?.DrawText(Text(text, typeface, size, color, (int)rect.Width), new Point(p.X, p.Y));
        }

        public override Size CalculateTextRect(string text, Typeface typeface, double size, int maxWidth = 0)
        {
            var formatted = Text(text, typeface, size, new ArgbColor(Colors.White), maxWidth);
            return new Size(formatted.WidthIncludingTrailingWhitespace, formatted.Height);
        }

        public override void RenderTexture2D(Texture2D texture, Point3D p, Vector3D u, Vector3D v)
        {
            var bitmap = (texture as TextureBitmap2D)?.Bitmap;
            if (_context == null || bitmap == null)
                return;
            var corners = new[] { p, p + u, p + v, p + u + v }.Select(ToScreen).ToList();
            var bounds = new Rect(new Point(corners.Min(c => c.X), corners.Min(c => c.Y)), new Point(corners.Max(c => c.X), corners.Max(c => c.Y)));
            _context.DrawImage(bitmap, bounds);
        }

        public override void RenderTexture2D(Texture2D texture, Point3D p, Vector3D u, Vector3D v, TextureFilterType magInterpolation,
            TextureFilterType minInterpolation, TextureFilterType mipInterpolation)
        {
            RenderTexture2D(texture, p, u, v);
        }

        protected override bool BeginRendering(IRenderEngineLock engineLockToken, bool offscreen)
        {
            if (State != InitializationState.Initialized)
                return false;
            _frame = new DrawingGroup();
            _context = _frame.Open();
            return true;
        }

        protected override void FinishRendering(IRenderEngineLock engineLockToken)
        {
            _context?.Close();
            _context = null;
        }

        protected override void PostFinishRendering(IRenderEngineLock engineLockToken, bool updateImageBuffer)
        {
            if (updateImageBuffer && _frame != null)
            {
                _frame.Freeze();
                _lastFrame = _frame;
            }
            _frame = null;
        }

        protected override void OnDeinitialize()
        {
            _context?.Close();
            _context = null;
            _frame = null;
        }

        protected override void OnInitialize()
        {
            _lastFrame = new DrawingGroup();
        }

        public override void OnSetupCamera(IRenderEngineLock lockToken, CompiledCamera camera)
        {
            _camera = camera;
        }

        public override int GetMaxSupportedTextureWidth()
        {
            return MaxTextureSize;
        }

        public override int GetMaxSupportedTextureHeight()
        {
            return MaxTextureSize;
        }

        public override void PrepareForApplicationShutdown()
        {
            OnDeinitialize();
        }

        private Size FramebufferSize()
        {
            var dimension = Device.FramebufferDimension;
            return new Size(Math.Max(1, dimension.X), Math.Max(1, dimension.Y));
        }

        private Matrix3D View()
        {
            return _camera?.ViewMatrix ?? Matrix3D.Identity;
        }

        private Matrix3D ViewProjection()
        {
            return _camera?.ViewProjectionMatrix ?? Matrix3D.Identity;
        }

        private Point ToScreen(Point3D world)
        {
            var p = WorldToFramebuffer(world);
            return new Point(p.X, p.Y);
        }

        private static Brush Brush(Pen pen)
        {
            var brush = new SolidColorBrush((Color)pen.Color);
            brush.Freeze();
            return brush;
        }

        private static System.Windows.Media.Pen WpfPen(Pen pen)
        {
            var wpfPen = new System.Windows.Media.Pen(Brush(pen), pen.Thickness) { DashStyle = pen.DashStyle ?? DashStyles.Solid };
            wpfPen.Freeze();
            return wpfPen;
        }

        private static FormattedText Text(string text, Typeface typeface, double size, ArgbColor color, int maxWidth)
        {
            var brush = new SolidColorBrush((Color)color);
            brush.Freeze();
            var formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, size, brush);
            if (maxWidth > 0)
                formatted.MaxTextWidth = maxWidth;
            return formatted;
        }
    }
}
