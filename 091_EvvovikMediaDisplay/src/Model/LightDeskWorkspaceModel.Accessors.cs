/*
 * Static pass-through helpers for LightDeskWorkspaceModel: each takes untyped object arguments,
 * casts them to a concrete model, DTO, logging, locking or task type, and reads, writes or invokes
 * one member, or returns a static or configured value. All methods are static and keep no state of
 * their own, so they can be called in any order; they only touch what they are given. Callers must
 * pass the right runtime type: a wrong type throws InvalidCastException at the cast, and a null
 * usually passes the cast and then throws NullReferenceException at the member access. Related
 * helpers form small groups, such as the frame and placeholder X/Y/Width/Height getters and
 * setters, the expression-tree builders, and the task start and exception readers.
 */
using System;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using FloatingPointExtensions = VelnoLin.Tools.Extensions.FloatingPointExtensions;

namespace Evvovik.MediaDisplay.Model
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region - Internal -

        internal static int GetPlaceholderCount(object placeholders)
        {
            // The argument must implement IOwsReadOnlyList<IPlaceholderModel>; ClearPlaceholders
            // instead casts to List<IPlaceholderModel>, so the same object only works with both if
            // it is both types.
            return((IOwsReadOnlyList<IPlaceholderModel>) placeholders).Count;
        }

        internal static object GetMediaDescriptor(object model)
        {
            return((IMediaBaseModel) model).MediaDescriptor;
        }

        internal static bool IsIntraoralDescriptor(object descriptor)
        {
            // Calls the extension method in its static form so the descriptor can arrive as a
            // plain object; a descriptor of another type fails at the cast, not inside
            // IsIntraoral.
            return IMediaBaseDescriptorModelExtensions.IsIntraoral((IMediaBaseDescriptorModel) descriptor);
        }

        internal static double GetVisualIOMediaFrameInitSizePercent()
        {
            return SidexisCommonConfiguration.VisualIOMediaFrameInitSizePercent;
        }

        internal static double
            GetMinimum(double first,
                double second)
        {
            // Math.Min returns NaN if either argument is NaN, so GetMinimum(double.NaN, 2.0) gives
            // NaN rather than 2.0; otherwise GetMinimum(3.5, 2.0) gives 2.0.
            return Math.Min(first,
                second);
        }

        internal static double GetDefaultAutoLayoutBufferXDirection()
        {
            // Returns the class-level default, so layout code can read it through the same helper
            // style as the instance-free accessors.
            return DefaultAutoLayoutBufferXDirection;
        }

        internal static double GetMaximum(double first,
            double second)
        {
            // Like GetMinimum, a NaN argument wins: GetMaximum(double.NaN, 5.0) returns NaN;
            // GetMaximum(1.0, 5.0) returns 5.0.
            return Math.Max(first,
                second);
        }

        internal static int GetTreeNodeCount(object nodes)
        {
            // Counts top-level entries of the collection passed in, not nodes nested further down
            // the tree.
            return((IReadOnlyCollection<TreeNode<LightDeskMediaData>>) nodes).Count;
        }

        internal static Guid GetViewsetGuid(object helperDto)
        {
            return((ViewsetWorkspaceHelperDto) helperDto).ViewsetGuid;
        }

        internal static bool AreGuidsDifferent(Guid first,
            Guid second)
        {
            // Guid comparison is by value over all 128 bits, so two separately created Guid values
            // with the same bytes count as equal here.
            return first != second;
        }

        internal static void LogWarning(object logger,
            object message)
        {
            ((ILogger) logger).Warn(message);
        }

        internal static void ClearPlaceholders(object placeholders)
        {
            ((List<IPlaceholderModel>) placeholders).Clear();
        }

        internal static object GetExpandedViewsetViewset(object expandedViewset)
        {
            // ExpandedViewset exposes Viewset, ScanModel and Roi; these three accessors read them
            // one at a time from the same object.
            return((ExpandedViewset) expandedViewset).Viewset;
        }

        internal static object GetExpandedViewsetScanModel(object expandedViewset)
        {
            return((ExpandedViewset) expandedViewset).ScanModel;
        }

        internal static void SetMediaDataModel(object mediaData,
            object model)
        {
            ((LightDeskMediaData) mediaData).Model =(IMediaBaseModel) model;
        }

        internal static object GetMediaDataConstraint(object mediaData)
        {
            return((LightDeskMediaData) mediaData).Constraint;
        }

        internal static System.Windows.Rect GetExpandedViewsetRoi(object expandedViewset)
        {
            return((ExpandedViewset) expandedViewset).Roi;
        }

        internal static void SetMediaDataConstraint(object mediaData,
            object constraint)
        {
            ((LightDeskMediaData) mediaData).Constraint =(LayoutConstraint) constraint;
        }

        internal static object GetKeyAdditionalDataIsSessionRestoredViewset()
        {
            // Returns the supporter's key for the additional-data entry that marks a viewset
            // restored from a session.
            return LightDeskWorkspaceModelSupporter.KeyAdditionalDataIsSessionRestoredViewset;
        }

        internal static void ClearConstraints(object constraints)
        {
            ((List<LayoutConstraint>) constraints).Clear();
        }

        internal static object
            CreateParameterExpression(Type type,
                object name)
        {
            // Expression.Parameter throws ArgumentNullException when type is null; a null name is
            // accepted and gives an unnamed parameter.
            return Expression.Parameter(type,
                (string) name);
        }

        internal static object GetMethodFromHandle(RuntimeMethodHandle handle)
        {
            // Returns a MethodBase; CreatePropertyExpression casts it to MethodInfo, so a handle
            // to a constructor would fail there with InvalidCastException.
            return MethodBase.GetMethodFromHandle(handle);
        }

        internal static object CreatePropertyExpression(object expression,
            object propertyAccessor)
        {
            // Expression.Property with a MethodInfo needs that method to be a property get or set
            // accessor; any other method makes it throw ArgumentException. Typical use: a
            // parameter from CreateParameterExpression plus a getter from GetMethodFromHandle
            // gives an expression such as x.Width.
            return Expression.Property((Expression) expression,
                (MethodInfo) propertyAccessor);
        }

        internal static void SetFrameWidth(object frame,
            double value)
        {
            ((IMediaFrameModel) frame).Width = value;
        }

        internal static void SetFrameY(object frame,
            double value)
        {
            ((IMediaFrameModel) frame).Y = value;
        }

        internal static void
            AdaptFrame(object frame,
                FrameAdaptMode mode)
        {
            ((IMediaFrameModel) frame).Adapt(mode);
        }

        internal static object FormatString(object format,
            object argument)
        {
            // Formats with the current culture, so a double argument 1.5 prints as "1.5" or "1,5"
            // depending on the thread's culture; FormatStringWithProvider with GetInvariantCulture
            // avoids that difference. A null format throws ArgumentNullException.
            return string.Format((string) format,
                argument);
        }

        internal static bool MoveNext(object enumerator)
        {
            // Uses the non-generic IEnumerator; it returns false once the sequence is exhausted,
            // and most collection enumerators throw InvalidOperationException if the collection
            // changed since enumeration began.
            return((System.Collections.IEnumerator) enumerator).MoveNext();
        }

        internal static void ClearViewsetHelpers(object helpers)
        {
            ((ICollection<ViewsetWorkspaceHelperDto>) helpers).Clear();
        }

        internal static double GetMaximizedFrameHeight(object frameInfo)
        {
            // MaximizedFrameInfo is assigned through a cast reference, which only compiles for a
            // class, so these setters change the shared object and not a copy.
            return((MaximizedFrameInfo) frameInfo).Height;
        }

        internal static void SetMaximizedFrameWidth(object frameInfo,
            double value)
        {
            ((MaximizedFrameInfo) frameInfo).Width = value;
        }

        internal static void SetMaximizedFrameHeight(object frameInfo,
            double value)
        {
            ((MaximizedFrameInfo) frameInfo).Height = value;
        }

        internal static void SetFrameHeight(object frame,
            double value)
        {
            ((IMediaFrameModel) frame).Height = value;
        }

        internal static bool GetApplyAutoLayout(object addMediaData)
        {
            // The LightDeskWorkspaceModelAddMediaData accessors below each read one option of an
            // add-media request: auto layout, property setting, anchor, centred anchor, visible
            // size and viewset-update flag.
            return((LightDeskWorkspaceModelAddMediaData) addMediaData).ApplyAutoLayout;
        }

        internal static double GetFrameWidth(object frame)
        {
            return((IMediaFrameModel) frame).Width;
        }

        internal static bool GetSetProperties(object addMediaData)
        {
            return((LightDeskWorkspaceModelAddMediaData) addMediaData).SetProperties;
        }

        internal static System.Windows.Point GetAnchor(object addMediaData)
        {
            return((LightDeskWorkspaceModelAddMediaData) addMediaData).Anchor;
        }

        internal static System.Windows.Size GetAddMediaVisibleSize(object addMediaData)
        {
            // Returns a WPF System.Windows.Size, unlike GetDtoSizeWidth and GetDtoSizeHeight,
            // which read the viewset DTO Size type.
            return((LightDeskWorkspaceModelAddMediaData) addMediaData).VisibleSize;
        }

        internal static double GetDefaultVisibleWidth()
        {
            return DefaultVisibleWidth;
        }

        internal static int GetDefaultFrameToVisibleSizeFactor()
        {
            // An int constant, unlike the other defaults here, which are doubles.
            return DefaultFrameToVisibleSizeFactor;
        }

        internal static bool GetCenteredAnchor(object addMediaData)
        {
            return((LightDeskWorkspaceModelAddMediaData) addMediaData).CenteredAnchor;
        }

        internal static void SetFrameX(object frame,
            double value)
        {
            ((IMediaFrameModel) frame).X = value;
        }

        internal static double GetDefaultPositioningOffsetYDirection()
        {
            return DefaultPositioningOffsetYDirection;
        }

        internal static double GetFrameX(object frame)
        {
            return((IMediaFrameModel) frame).X;
        }

        internal static double GetFrameY(object frame)
        {
            return((IMediaFrameModel) frame).Y;
        }

        internal static void SetPlaceholderWidth(object placeholder,
            double value)
        {
            ((IPlaceholderModel) placeholder).Width = value;
        }

        internal static void SetPlaceholderHeight(object placeholder,
            double value)
        {
            ((IPlaceholderModel) placeholder).Height = value;
        }

        internal static bool GetIsViewsetUpdate(object addMediaData)
        {
            return((LightDeskWorkspaceModelAddMediaData) addMediaData).IsViewsetUpdate;
        }

        internal static double GetDefaultPositioningOffsetXDirection()
        {
            return DefaultPositioningOffsetXDirection;
        }

        internal static void SetPlaceholderX(object placeholder,
            double value)
        {
            ((IPlaceholderModel) placeholder).X = value;
        }

        internal static double GetPlaceholderX(object placeholder)
        {
            return((IPlaceholderModel) placeholder).X;
        }

        internal static double GetPlaceholderWidth(object placeholder)
        {
            return((IPlaceholderModel) placeholder).Width;
        }

        internal static double GetPlaceholderHeight(object placeholder)
        {
            return((IPlaceholderModel) placeholder).Height;
        }

        internal static void SetPlaceholderY(object placeholder,
            double value)
        {
            ((IPlaceholderModel) placeholder).Y = value;
        }

        internal static int GetMaximizedFrameCount(object maximizedFrames)
        {
            return((Dictionary<IMediaFrameModel,
                MaximizedFrameInfo>) maximizedFrames).Count;
        }

        /// <summary>
        /// Detaches every handler registered with this listener, not only those for one source.
        /// </summary>
        internal static void DetachAllListeners(object listener)
        {
            ((VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts.INotifyPropertyChangedListener) listener).DetachAll();
        }

        internal static object GetTaskFactory()
        {
            return Task.Factory;
        }

        internal static object StartTask(object factory,
            object action)
        {
            // Starts the action and returns the Task at once without waiting; an exception thrown
            // by the action does not surface here but is stored in the task, where
            // GetTaskException or GetFaultedTaskException can read it.
            return ((TaskFactory) factory).StartNew((Action) action);
        }

        internal static void RestoreMaximizedFrame(object frameInfo,
            object frame)
        {
            ((MaximizedFrameInfo) frameInfo).Restore((IMediaFrameModel) frame);
        }

        internal static void ClearMaximizedFrames(object maximizedFrames)
        {
            ((Dictionary<IMediaFrameModel, MaximizedFrameInfo>) maximizedFrames).Clear();
        }

        internal static bool AreGuidsEqual(Guid first,
            Guid second)
        {
            return first == second;
        }

        internal static object GetMediaManager(object workspace)
        {
            // The cast is to DynamicMediaWorkspaceBase, the base of LightDeskWorkspaceModel, so
            // any workspace derived from it is accepted.
            return((DynamicMediaWorkspaceBase) workspace).MediaManager;
        }

        internal static bool IsMediaDeleted(object model)
        {
            return((IMediaBaseModel) model).IsDeleted;
        }

        internal static void LogWarningWithException(object logger,
            object message,
            object exception)
        {
            ((ILogger) logger).Warn(message,(
                Exception) exception);
        }

        internal static object GetEventAggregator(object workspace)
        {
            return((DynamicMediaWorkspaceBase) workspace).EventAggregator;
        }

        internal static LockerValidationState GetLockerValidationState(object lockException)
        {
            // Only a LockException carries this state; a general Exception passed here throws
            // InvalidCastException.
            return((LockException) lockException).LockerValidationState;
        }

        internal static object GetInfoMessageTitle()
        {
            return VelnoLin.Resources.Properties.BasicResources.InfoMessageTitle;
        }

        internal static object GetInnerException(object exception)
        {
            // Returns null when the exception wraps no inner exception.
            return((Exception) exception).InnerException;
        }

        internal static object GetRootNode(object model)
        {
            return((IMediaBaseModel) model).RootNode;
        }

        internal static object GetRegisteredPatient(object registrationManager)
        {
            return((IPatientRegistrationManager) registrationManager).RegisteredPatient;
        }

        internal static object GetViewsetTotalSize(object viewset)
        {
            return((ViewsetDto) viewset).TotalSize;
        }

        internal static double GetDtoSizeHeight(object size)
        {
            // The fully qualified VelnoLin.Data.Dto.Viewsets.Size is used because
            // System.Windows.Size is a different type; passing a WPF Size here fails at the cast.
            return((VelnoLin.Data.Dto.Viewsets.Size) size).Height;
        }

        internal static double GetDtoSizeWidth(object size)
        {
            return((VelnoLin.Data.Dto.Viewsets.Size) size).Width;
        }

        internal static bool IsNaN(double value)
        {
            // Needed because NaN compares unequal to everything, itself included, so a check like
            // value == double.NaN is always false.
            return double.IsNaN(value);
        }

        internal static object GetAssociatedMediaDescriptorName(object viewset)
        {
            return((ViewsetDto) viewset).AssociatedMediaDescriptorName;
        }

        internal static bool IsNullOrWhiteSpace(object text)
        {
            // Returns true for null, for a zero-length string and for strings of only whitespace
            // such as "  ".
            return string.IsNullOrWhiteSpace((string) text);
        }

        internal static object GetInvariantCulture()
        {
            return CultureInfo.InvariantCulture;
        }

        internal static object FormatStringWithProvider(object provider,
            object format,
            object argument)
        {
            // With the invariant culture as provider, 1.5 formats as "1.5" regardless of the
            // thread's culture.
            return string.Format((IFormatProvider) provider,(
                string) format, argument);
        }

        internal static object GetViewBoxFrame(object viewBox)
        {
            return((ViewBoxDto) viewBox).Frame;
        }

        internal static System.Windows.Rect ToWpfRect(object rect)
        {
            // Calls the DTO extension in static form so the viewset Rect can be passed as an
            // object and come back as a WPF Rect.
            return VelnoLin.Data.Dto.Viewsets.Extensions.ToWpfRect((VelnoLin.Data.Dto.Viewsets.Rect) rect);
        }

        internal static Guid GetAssociatedImageGuid(object viewBox)
        {
            return((ViewBoxDto) viewBox).AssociatedImageGuid;
        }

        internal static int GetPlaceholderOrderPosition(object placeholder)
        {
            // Casts to the concrete PlaceholderModel, not IPlaceholderModel as the other
            // placeholder accessors do, so other implementations of the interface fail here.
            return((PlaceholderModel) placeholder).OrderPosition;
        }

        internal static int GetViewBoxOrderPosition(object viewBox)
        {
            return((ViewBoxDto) viewBox).OrderPosition;
        }

        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        internal static object GetMetaDataMapper()
        {
            return MediaWorkspaceBase.MetaDataMapper;
        }

        internal static object GetContainerInfo(object container)
        {
            // GetContainerInfo and GetContainerGuid are used in sequence: the first returns the
            // ContainerInfo, the second reads its Guid.
            return((IMediaSummaryContainer) container).Info;
        }

        internal static Guid GetContainerGuid(object containerInfo)
        {
            return((ContainerInfo) containerInfo).Guid;
        }

        internal static object GetLogicalTypeName(object workspace)
        {
            return((MediaWorkspaceBase) workspace).LogicalTypeName;
        }

        internal static void SetLogicalTypeName(object workspace,
            object name)
        {
            ((MediaWorkspaceBase) workspace).LogicalTypeName =(string) name;
        }

        internal static object GetLogicalCategoryName(object workspace)
        {
            return((MediaWorkspaceBase) workspace).LogicalCategoryName;
        }

        internal static void SetLogicalCategoryName(object workspace,
            object name)
        {
            ((MediaWorkspaceBase) workspace).LogicalCategoryName =(string) name;
        }

        internal static object ReadViewsetChangedBroker(object workspace)
        {
            return((LightDeskWorkspaceModel) workspace).ViewsetChangedBroker;
        }

        internal static object CreateFromPrototypeDependency(object dependency,
            object workspace)
        {
            // Passes the workspace to the external dependency's Create and returns whatever it
            // builds for that workspace.
            return ((IMediaWorkspacePrototypeExternalDependency) dependency).Create((IMediaWorkspaceModel) workspace);
        }

        internal static object GetLockOwner(object lockInfo)
        {
            return((ILockInfo) lockInfo).Owner;
        }

        internal static object GetLockerName(object locker)
        {
            return((ILocker) locker).Name;
        }

        internal static bool AreStringsDifferent(object first,
            object second)
        {
            // The casts make this string inequality, which compares by value and case-sensitively:
            // "a" against "A" returns true, and null against a non-null string returns true.
            return(string) first !=(string) second;
        }

        internal static object GetTaskException(object task)
        {
            // Task.Exception is an AggregateException wrapping the failures, or null when the task
            // has not faulted.
            return((Task) task).Exception;
        }

        internal static object GetFaultedTaskException(object task)
        {
            // Reads the same Task.Exception as GetTaskException, so it too returns null for a task
            // that has not faulted.
            return((Task) task).Exception;
        }

        internal static void LogError(object logger,
            object message)
        {
            ((ILogger) logger).Error(message);
        }

        internal static bool AreAlmostEqual(double first,
            double second)
        {
            // Compares through the floating-point extension instead of ==, so values that differ
            // only by rounding, such as 0.1 + 0.2 and 0.3, can count as equal.
            return FloatingPointExtensions.AlmostEqual(first,
                second);
        }

        internal static double GetFrameHeight(object frame)
        {
            return((IMediaFrameModel) frame).Height;
        }

        internal static double GetMinMediaFrameWidth()
        {
            // Lower bound for frame width, taken from the shared properties;
            // GetMinMediaFrameHeight gives the matching bound for height.
            return SharedProperties.MinMediaFrameWidth;
        }

        internal static double GetMinMediaFrameHeight()
        {
            return SharedProperties.MinMediaFrameHeight;
        }

        #endregion - Internal -
    }
}
