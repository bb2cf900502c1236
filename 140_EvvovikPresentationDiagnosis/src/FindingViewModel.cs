/*
 * Wraps one finding model for the diagnosis view. It keeps an editable copy of the finding's
 * description and an observable list of anatomic regions that mirrors the model's classic regions.
 * User edits to the region list are written back to the model on the UI thread. Text edits stay
 * local until CommitTextualChanges copies them into the model. Refresh reloads both from a DTO,
 * and the internal-change flag stops that reload from counting as a user edit. The parent view
 * model supplies the selected doctor, view-state saving and modification notices.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;

using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;

using Evvovik.Presentation.Diagnosis.Contracts;

using IAnatomicRegion = VelnoLin.Business.Model.Contracts.IAnatomicRegion;

#endregion



namespace Evvovik.Presentation.Diagnosis
{
	#region Support Types

	/// <summary>
	/// Provides means for presentation, manipulation and management of a finding.
	/// </summary>
	internal sealed class FindingViewModel : NotifyPropertyChangedBase, IFindingViewModel
	{
		#region Construction and Disposal

		/// <summary>
		/// The region list is filled before the change handler is attached, so building it does not
		/// mark the finding modified. IsEmpty starts true even when the model already has text or
		/// regions.
		/// </summary>
		public FindingViewModel(DiagnosisViewModel parent, IFindingModel findingModel, ISiteManager siteManager, IUIDispatcherContext dispatcherContext)
		{

			if (parent == null)
				throw new ArgumentNullException("parent");
			if (findingModel == null)
				throw new ArgumentNullException("findingModel");
			if (siteManager == null)
				throw new ArgumentNullException("siteManager");
			_parent = parent;
			Finding = findingModel;
			_siteManager = siteManager;
			_dispatcherContext = dispatcherContext;
			_findingText = Finding.Description; // hold on to original text...
			// Regions are converted using the site's dental chart setting (FDI or not), the same
			// setting used later for the display string.
			AnatomicRegions = new ObservableCollection<IAnatomicRegion>(Finding.ClassicRegions.ToAnatomicRegions(_siteManager.IsDentalChartFDI));
			AnatomicRegions.CollectionChanged += HandleAnatomicRegionChanged;
			IsEmpty = true;
		}

		#endregion



		#region Private Methods

		#region event management

		private void HandleAnatomicRegionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Refresh sets this flag while it clears and refills the list, so those changes are
			// not written back or flagged as user edits.
			if (_isInternalChange)
				return;
			var uiThread = Thread.CurrentThread;
			// The model update and the notification run on the UI thread. From any other thread
			// the same work is marshalled through the dispatcher.
			if (_dispatcherContext.IsUIThread(uiThread))
			{
				Finding.ClassicRegions = AnatomicRegions.ToClassicRegionCollection();
				IsUserModified = true;
				IsEmpty = false;
				RaisePropertyChanged("AnatomicRegionString");
			}
			else
			{
				_dispatcherContext.Invoke(new Action(() =>
				{
					Finding.ClassicRegions = AnatomicRegions.ToClassicRegionCollection();
					IsUserModified = true;
					IsEmpty = false;
					RaisePropertyChanged("AnatomicRegionString");
				}));
			}
		}

		#endregion

		private void SetText(string value)
		{
			// The model description stays blank until CommitTextualChanges, so every non-blank
			// value set on a new finding before the commit asks the parent to save the view state
			// and re-announces Image.
			if (!string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(Finding.Description))
			{
				_parent.TrySaveViewState(Finding);
				RaisePropertyChanged("Image");
			}
			_findingText = value;
			IsEmpty = false;
			// When the text matches the model description again, the parent is not notified and no
			// Text change is raised, but IsEmpty is still cleared.
			if (!IsTextModifiedLocally)
				return;
			_parent.OnSelectedFindingModified();
			IsUserModified = true;
			RaisePropertyChanged("Text");
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Returns false without changing anything when the DTO, its region data or its description
		/// is null. Otherwise the regions are deserialized twice: once for the model and once for
		/// the list rebuilt on the dispatcher. The new text is not committed, so
		/// IsTextModifiedLocally still compares it against the old model description.
		/// </summary>
		public bool Refresh(FindingDto dto)
		{
			if (dto == null)
				return false;
			if (dto.AnatomicRegions == null)
				return false;
			if (dto.Description == null)
				return false;
			Finding.ClassicRegions = ClassicRegionCollection.SafeDeserialize(dto.AnatomicRegions);
			_findingText = dto.Description;
			// IsEmpty here depends only on the text, not on whether any regions were loaded.
			if (_findingText.IsNotNullOrEmpty())
			{
				IsEmpty = false;
			}
			else
			{
				IsEmpty = true;
			}
			_dispatcherContext.Invoke(new Action(() =>
			{
				_isInternalChange = true;
				AnatomicRegions.Clear();
				AnatomicRegions.AddRange(ClassicRegionCollection.SafeDeserialize(dto.AnatomicRegions).ToAnatomicRegions(_siteManager.IsDentalChartFDI));
				_isInternalChange = false;
				RaisePropertyChanged("Text");
				RaisePropertyChanged("AnatomicRegionString");
			}));
			return true;
		}

		public void RefreshDoctor()
		{
			RaisePropertyChanged("Fineprint");
			RaisePropertyChanged("MatchingDoctorSelected");
			RaisePropertyChanged("IsFindingEnabled");
		}

		/// <summary>
		/// After this call, IsTextModifiedLocally is false until the text changes again.
		/// </summary>
		public void CommitTextualChanges()
		{
			Finding.Description = _findingText;
		}
		#endregion

		#region Public Properties, Indexers

		public bool ShowImagePopup
		{
			get
			{
				return DiagnosisPresentationConfiguration.ShowFindingImagePopup;
			}
		}

		public IFindingModel Finding { get; }

		public string Fineprint
		{
			get
			{
				// The "g" format gives the general short date and time in the current culture,
				// followed by the doctor's full name.
				return String.Format("{0:g} {1}", Finding.CreationTimeStamp, Finding.ResponsibleDoctor.FullName);
			}
		}

		public bool MatchingDoctorSelected
		{
			get
			{
				return _parent.SelectedDoctor.Guid == Finding.ResponsibleDoctor.Guid;
			}
		}

		public BitmapSource Image
		{
			get
			{
				return Finding.Image;
			}
		}


		/// <summary>
		/// Holds the user edited finding text that gets committed to the data model by CommitTextualChanges.
		/// </summary>
		public string Text
		{
			get
			{
				return _findingText;
			}
			set
			{
				SetText(value);
			}
		}

		private bool _isReadOnlyActive;
		/// <summary>
		/// Deactivates all editing capabilities for this view
		/// </summary>
		public bool IsReadOnlyActive
		{
			get
			{
				return _isReadOnlyActive;
			}
			set
			{
				if (_isReadOnlyActive == value)
					return;
				_isReadOnlyActive = value;
				RaisePropertyChanged("IsReadOnlyActive");
				RaisePropertyChanged("IsFindingEnabled");
			}
		}

		/// <summary>
		/// Editing is allowed only when read-only mode is off and the selected doctor's Guid equals
		/// the finding's responsible doctor's Guid.
		/// </summary>
		public bool IsFindingEnabled
		{
			get
			{
				if (IsReadOnlyActive)
					return false;
				return MatchingDoctorSelected;
			}
		}

		public string AnatomicRegionString
		{
			get
			{
				return Finding.ClassicRegions.ToLocalizedCsv(_siteManager.IsDentalChartFDI);
			}
		}

		public bool IsTextModifiedLocally
		{
			get
			{
				// The comparison is ordinal and exact, so "abc" and "abc " count as a local
				// modification.
				return !_findingText.Equals(Finding.Description);
			}
		}

		private bool _isInternalChange;
		private readonly DiagnosisViewModel _parent;
		private readonly ISiteManager _siteManager;
		private IUIDispatcherContext _dispatcherContext;
		private string _findingText;
		private bool _isEmpty;
		/// <summary>
		/// No change notification is raised for this property, so bindings see updates only when
		/// they are re-read.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return _isEmpty;
			}
			private set
			{
				_isEmpty = value;
			}
		}

		private bool _isUserModified;
		/// <summary>
		/// Checks if the property value was modified after being loaded from model.
		/// </summary>
		public bool IsUserModified
		{
			get
			{
				return _isUserModified;
			}
			set
			{
				_isUserModified = value;
			}
		}

		public ObservableCollection<IAnatomicRegion> AnatomicRegions { get; }
		#endregion

	}
	#endregion

}
