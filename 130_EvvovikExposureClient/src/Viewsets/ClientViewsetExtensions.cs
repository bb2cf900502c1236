using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Exposure.Client.Viewsets.ViewModels;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Client.Viewsets
{
    /// <summary>
    /// The client side of the viewsets: converts stored viewset templates into the editor's view
    /// models and back, and supports dragging viewset items (pointer position, view scale, the
    /// floating feedback window).
    /// </summary>
    internal static class ClientViewsetExtensions
    {
        /// <summary>
        /// The editor's view model of a stored template: its name and description are those of
        /// the template's media descriptor in the current UI culture (the template's own
        /// localizations when the descriptor does not exist yet), its icon the descriptor's big
        /// icon, its slots the template's view boxes in their order.
        /// </summary>
        public static ITemplateViewModel TransformTemplate(this ViewsetTemplateDto templateDto, IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager, IImageRepository imageRepository, IUIDispatcherContext dispatcherContext)
        {
            if (templateDto == null) throw new ArgumentNullException(nameof(templateDto));

            var descriptor = mediaBaseDescriptorManager.TryGetByLogicalName(templateDto.AssociatedMediaDescriptorName);
            var localization = GetLocalization(templateDto.DescriptorLocalizations, CultureInfo.CurrentUICulture);

            string name = descriptor != null ? mediaDescriptorNameResolver.ShortName(descriptor) : localization?.ShortName;
            string description = descriptor != null && descriptor.DescriptorLocalizations != null
                                 && descriptor.DescriptorLocalizations.TryGetValue(CultureInfo.CurrentUICulture.Name, out var descriptorLocalization)
                ? descriptorLocalization.VerboseName
                : localization?.VerboseName;

            ImageSource icon = descriptor != null ? imageRepository.TryGetBigDescriptorIcon(descriptor) : null;
            if (icon != null && icon.CanFreeze)
            {
                icon.Freeze();
            }

            var totalSize = templateDto.TotalSize != null ? templateDto.TotalSize.TransformSize() : System.Windows.Size.Empty;
            var items = (templateDto.ViewBoxes ?? new List<ViewBoxDto>())
                .OrderBy(box => box.OrderPosition)
                .Select(box => (ITemplateItemViewModel)new TemplateItemViewModel(box.MediaDescriptorLogicalName, box.SensorRotation.TransformSensorOrientation(),
                    box.Frame.TransformRectangle(), box.OrderPosition, totalSize, ToAnatomicRegions(box.AnatomicRegion), dispatcherContext))
                .ToList();

            var template = new TemplateViewModel(templateDto.AssociatedMediaDescriptorName, totalSize, items, icon, name, description, templateDto.IsSystemTemplate)
            {
                CreationTimeStamp = templateDto.CreationTimeStamp,
                LastUsageTimeStamp = templateDto.LastUsageTimeStamp
            };

            // A freshly loaded template counts as unchanged.
            template.ResetModifiedFlags();
            return template;
        }

        /// <summary>
        /// The stored form of an edited template: its slots as view boxes in their order (a slot
        /// keeps its first anatomic region), its name and description as the localization of the
        /// current UI culture.
        /// </summary>
        public static ViewsetTemplateDto TransformTemplateBack(ITemplateViewModel template)
        {
            if (template == null) throw new ArgumentNullException(nameof(template));

            var totalSize = template is RenderingViewModel renderingViewModel ? renderingViewModel.TotalSize : System.Windows.Size.Empty;

            return new ViewsetTemplateDto
            {
                AssociatedMediaDescriptorName = template.AssociatedMediaDescriptorName,
                CreationTimeStamp = template.CreationTimeStamp,
                LastUsageTimeStamp = template.LastUsageTimeStamp,
                IsSystemTemplate = template.IsSystemTemplate,
                TotalSize = totalSize.TransformSizeBack(),
                ViewBoxes = template.ViewsetItems
                    .OrderBy(item => item.OrderPosition)
                    .Select(ToViewBox)
                    .ToList(),
                DescriptorLocalizations = new List<DescriptorLocalizationDto>
                {
                    new DescriptorLocalizationDto
                    {
                        Culture = CultureInfo.CurrentUICulture.Name,
                        ShortName = template.Name,
                        VerboseName = template.Description
                    }
                }
            };
        }

        /// <summary>
        /// Reads the pointer position in screen pixels; false (and the point unchanged) when it
        /// cannot be read.
        /// </summary>
        public static bool GetNativeMousePosition(ref NativePoint nativePoint)
        {
            return GetCursorPos(ref nativePoint);
        }

        /// <summary>
        /// How much one unit of the view measures on screen along the view's axes. For a sensor
        /// turned a quarter (horizontal orientations) the view's axes run across the screen's, so
        /// the two scales swap.
        /// </summary>
        public static Vector GetScale(ViewsetItemView view, SensorOrientation sensorOrientation)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));

            var scale = new Vector(1, 1);
            var root = PresentationSource.FromVisual(view)?.RootVisual;
            if (root != null && !ReferenceEquals(root, view) && view.IsDescendantOf(root) && view.TransformToAncestor(root) is Transform transform)
            {
                Matrix matrix = transform.Value;
                scale = new Vector(Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12),
                                   Math.Sqrt(matrix.M21 * matrix.M21 + matrix.M22 * matrix.M22));
            }

            return IsQuarterTurn(sensorOrientation) ? new Vector(scale.Y, scale.X) : scale;
        }

        /// <summary>
        /// The floating window that follows the pointer while an item is dragged: the dragged image
        /// at the size the item has on screen, without frame or task bar entry, above all other
        /// windows and never taking the focus or the pointer. A hidden image shows faded, a deleted
        /// one crossed out. The caller shows, moves and closes it.
        /// </summary>
        public static Window CreateDragDropFeedbackItem(ViewsetItemView view, SensorOrientation sensorOrientation, ImageSource image, bool isDeleted, bool isHidden)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));

            Vector scale = GetScale(view, sensorOrientation);
            double width = Math.Max(1, view.ActualWidth * (IsQuarterTurn(sensorOrientation) ? scale.Y : scale.X) * ViewsetDefinitions.DragAndDropFeedbackObjectAdditionalWidthScalingFactor);
            double height = Math.Max(1, view.ActualHeight * (IsQuarterTurn(sensorOrientation) ? scale.X : scale.Y) * ViewsetDefinitions.DragAndDropFeedbackObjectAdditionalHeightScalingFactor);

            var content = new Grid { IsHitTestVisible = false };
            content.Children.Add(new Image
            {
                Source = image,
                Stretch = Stretch.Uniform,
                Opacity = isHidden ? 0.4 : 1.0
            });

            if (isDeleted)
            {
                content.Children.Add(new Line { X1 = 0, Y1 = 0, X2 = width, Y2 = height, Stroke = Brushes.Red, StrokeThickness = 2 });
                content.Children.Add(new Line { X1 = width, Y1 = 0, X2 = 0, Y2 = height, Stroke = Brushes.Red, StrokeThickness = 2 });
            }

            return new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                Focusable = false,
                IsHitTestVisible = false,
                Width = width,
                Height = height,
                Opacity = ViewsetDefinitions.DragAndDropFeedbackObjectOpacity,
                Content = content
            };
        }

        private static ViewBoxDto ToViewBox(ITemplateItemViewModel item)
        {
            var renderingItem = item as RenderingItemViewModel;
            return new ViewBoxDto
            {
                Frame = item.Frame.TransformRectangleBack(),
                AnatomicRegion = item.AnatomicRegions?.Select(region => region.LogicalName.ToString()).FirstOrDefault(),
                MediaDescriptorLogicalName = renderingItem?.MediaDescriptorLogicalName,
                OrderPosition = item.OrderPosition,
                SensorRotation = renderingItem?.SensorOrientation.TransformSensorOrientationBack(),
                AssociatedImageGuid = renderingItem?.ImageGuid ?? Guid.Empty
            };
        }

        private static IEnumerable<IAnatomicRegion> ToAnatomicRegions(string anatomicRegion)
        {
            return string.IsNullOrEmpty(anatomicRegion)
                ? Enumerable.Empty<IAnatomicRegion>()
                : new[] { anatomicRegion }.ToAnatomicRegions(SettingsAdapter.IsDentalChartFdi);
        }

        private static DescriptorLocalizationDto GetLocalization(IList<DescriptorLocalizationDto> localizations, CultureInfo culture)
        {
            if (localizations == null || localizations.Count == 0)
            {
                return null;
            }

            return localizations.FirstOrDefault(l => string.Equals(l.Culture, culture.Name, StringComparison.OrdinalIgnoreCase))
                   ?? localizations.FirstOrDefault(l => string.Equals(l.Culture, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
                   ?? localizations[0];
        }

        private static bool IsQuarterTurn(SensorOrientation sensorOrientation)
        {
            return sensorOrientation == SensorOrientation.HorizontalLeft || sensorOrientation == SensorOrientation.HorizontalRight;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref NativePoint point);
    }
}
