/*
 * Holds the indication details of an exposure order for binding: the indicating doctor, the
 * radiology technician, the pregnancy flag, the free-text indication and the anatomic regions
 * shown on an odontogram. The constructor loads the selectable doctor and technician lists from
 * the user manager. Init then fills state from the patient first and from the order second, so
 * values found on the order override the patient-derived defaults. Assigning AnatomicRegions
 * replaces the OdontogramHelper that keeps the selected odontogram regions in sync with that
 * collection. SetSelectedProgram refreshes text snippets for the chosen media classification and
 * decides whether the odontogram is editable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using Evvovik.Presentation.MediaManagement;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Exposure.Client.ViewModels
{
    using VelnoLin.Tools.Extensions;

    public sealed class RealIndicationViewModel : NotifyPropertyChangedBase, IOdontogramSupporter
    {
        private readonly ISiteManager _siteManager;
        private readonly IUserManager _userManager;
        private readonly ObservableCollection<OdontogramAnatomicRegion> _mixedDentionRegions;
        private readonly ObservableCollection<OdontogramAnatomicRegion> _permanentDentionRegion;
        private readonly ObservableCollection<OdontogramAnatomicRegion> _selectedRegions;
        private readonly IUIDispatcherContext _dispatcherContext;
        private ObservableCollection<IAnatomicRegion> _anatomicRegions;
        private IUserModel _indicatingDoctor;
        private string _indication;
        private bool _isOdontogramEnabled;
        private bool _isPregnant;
        private bool _isPregnantEnabled;
        private bool _morePopupIsOpen;
        private OdontogramHelper _odontogramHelper;
        private IUserModel _radiologyTech;

        public RealIndicationViewModel(ISiteManager siteManager, IUserManager userManager, IUIDispatcherContext dispatcherContext)
        {
            // The mixed (true) and permanent (false) dentition region sets are built once here and
            // only exposed for binding afterwards.
            _mixedDentionRegions      = new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(true));
            _permanentDentionRegion   = new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(false));
            _selectedRegions          = new ObservableCollection<OdontogramAnatomicRegion>();
            SnippetViewHelper         = new SnippetViewHelper();
            _siteManager              = siteManager;
            _userManager              = userManager;
            _dispatcherContext        = dispatcherContext;
            IndicatingDoctors         = _userManager.GetActiveUserModelsByRoleName(RoleNames.User).ToList();
            // Every indicating doctor is also offered as a technician, and Distinct drops
            // duplicates for users holding both roles, so an attending doctor assigned to both
            // roles can appear in both lists.
            RadiologyTechs            = _userManager.GetActiveUserModelsByRoleName(RoleNames.RadiologyTech).Concat(IndicatingDoctors).Distinct().ToList();
            _isPregnant               = false;
            _isPregnantEnabled        = false;
            // Defaults to the first technician in the list, or null when the list is empty.
            _radiologyTech            = RadiologyTechs.FirstOrDefault();
            _morePopupIsOpen          = false;
        }

        public IUserModel IndicatingDoctor
        {
            get => _indicatingDoctor;
            set => CompareSetRaiseProperty(ref _indicatingDoctor, value, () => IndicatingDoctor);
        }

        public IReadOnlyCollection<IUserModel> IndicatingDoctors { get; }

        public string Indication
        {
            get => _indication;
            // Null or whitespace input is stored as an empty string, so after any assignment the
            // getter never returns null.
            set => CompareSetRaiseProperty(ref _indication, string.IsNullOrWhiteSpace(value) ? string.Empty : value, nameof(Indication));
        }

        public bool IsPregnant
        {
            get => _isPregnant;
            set => CompareSetRaiseProperty(ref _isPregnant, value, () => IsPregnant);
        }

        public bool IsPregnantEnabled
        {
            get => _isPregnantEnabled;
            private set => CompareSetRaiseProperty(ref _isPregnantEnabled, value, () => IsPregnantEnabled);
        }

        public int MaximumLengthIndication => SettingsAdapter.MaximumLengthIndication;

        public ObservableCollection<OdontogramAnatomicRegion> MixedDentionRegions => _mixedDentionRegions;

        public bool MorePopupIsOpen
        {
            get => _morePopupIsOpen;
            set => CompareSetRaiseProperty(ref _morePopupIsOpen, value, () => MorePopupIsOpen);
        }

        public ObservableCollection<OdontogramAnatomicRegion> PermanentDentionRegion => _permanentDentionRegion;

        public IUserModel RadiologyTech
        {
            get => _radiologyTech;
            set => CompareSetRaiseProperty(ref _radiologyTech, value, () => RadiologyTech);
        }

        public IReadOnlyCollection<IUserModel> RadiologyTechs { get; }

        public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions => _selectedRegions;

        public SnippetViewHelper SnippetViewHelper { get; }

        public ObservableCollection<IAnatomicRegion> AnatomicRegions
        {
            get => _anatomicRegions;
            private set
            {
                // Computed before the assignment because CompareSetRaiseProperty overwrites the
                // field, after which the old and new collections could no longer be compared.
                var changed = _anatomicRegions != value;
                // The previous helper stops syncing before a different collection takes its place.
                if (changed && _odontogramHelper != null) _odontogramHelper.StopSync();
                CompareSetRaiseProperty(ref _anatomicRegions, value, () => AnatomicRegions);
                // Assigning null only stops the previous helper and creates no replacement.
                if (!changed || AnatomicRegions == null) return;
                _odontogramHelper = new OdontogramHelper(_selectedRegions, AnatomicRegions, _dispatcherContext);
                // The reset notification is raised before StartSync, so listeners rebuild from the
                // full new collection before incremental syncing begins.
                _odontogramHelper.RaiseNotifyCollectionChangedActionResetOn(AnatomicRegions);
                _odontogramHelper.StartSync();
            }
        }

        public bool IsOdontogramEnabled
        {
            get => _isOdontogramEnabled;
            set => CompareSetRaiseProperty(ref _isOdontogramEnabled, value, () => IsOdontogramEnabled);
        }

        internal void Init(IPatientModel currentPatient, IOrderModel currentOrderModel)
        {
            // The order is applied after the patient, so the doctor, technician and pregnancy
            // values taken from the order replace those chosen from the patient.
            SetStateFromPatient(currentPatient);
            SetStateFromOrder(currentOrderModel);
        }

        internal void SetSelectedProgram(ItemDescriptor itemDescriptor)
        {
            // For any descriptor that is not an ItemDescriptor of IMediaBaseDescriptorModel, these
            // defaults stay in place: the snippet name is empty and the odontogram is enabled.
            ITemplateViewModel template = null;
            string snippedName = string.Empty;

            if (itemDescriptor is ItemDescriptor<IMediaBaseDescriptorModel> descriptor)
            {
                var mediaClassification = descriptor.Item.Classification;
                snippedName             = mediaClassification.ToString();
                template                = descriptor.Data as ITemplateViewModel;
            }

            this.SnippetViewHelper.UpdateTextTemplates(this, snippedName);
            // If every viewset item already defines regions, this is false; if at least one item
            // has none, or there is no template, the user can pick regions.
            IsOdontogramEnabled = template == null || template.ViewsetItems.Any(item => !item.AnatomicRegions.Any());
        }

        private void SetStateFromOrder(IOrderModel order)
        {
            if (order == null) throw new ArgumentNullException(nameof(order));

            // The doctor is matched by Guid against the active list; if there is no match,
            // IndicatingDoctor becomes null and the patient-based choice is lost.
            if (order.IndicatingDoctor != null)
                IndicatingDoctor = IndicatingDoctors.FirstOrDefault(item => item.Guid == order.IndicatingDoctor.Guid);

            // This is a direct cast, so an order that does not implement IAccessRadiologyTech
            // throws InvalidCastException here.
            var accessRadiologyTech = (IAccessRadiologyTech) order;
            if (accessRadiologyTech.RadiologyTech != null)
                RadiologyTech = RadiologyTechs.FirstOrDefault(userModel => userModel.Guid == accessRadiologyTech.RadiologyTech.Guid);

            var patientSnapshot = order.Patient;
            IsPregnant          = patientSnapshot.IsPatientPregnant;

            Indication      = GetReasonWithoutRegion(order);
            // The regions use FDI or the other chart notation according to the setting, and the
            // assignment starts a new OdontogramHelper.
            AnatomicRegions = new ObservableCollection<IAnatomicRegion>(order.ClassicRegions.ToAnatomicRegions(SettingsAdapter.IsDentalChartFdi));
        }

        private string GetReasonWithoutRegion(IOrderModel order)
        {
            if (string.IsNullOrWhiteSpace(order.Reason)) return string.Empty;

            var representativeTooth = order.ClassicRegions.GetRepresentativeTooth();

            // Example: with representative tooth "14", a reason of "14: pain" yields "pain", while
            // "pain" or "13: pain" is returned unchanged.
            return representativeTooth.IsNullOrEmpty() ? order.Reason : order.Reason.StartsWith(representativeTooth + ": ") ? order.Reason.Substring((representativeTooth + ": ").Length) : order.Reason;
        }

        private void SetStateFromPatient(IPatientModel currentPatient)
        {
            // The pregnancy option is enabled only for female patients; IsPregnant itself is still
            // set from the order.
            IsPregnantEnabled = currentPatient.Gender == Sex.Female;

            var attendingDoctor = (IUserModel) currentPatient.TryGetAttendingDoctor();
            if (attendingDoctor != null && attendingDoctor.IsActive)
            {
                // An active attending doctor fills both roles, and the return skips the site
                // default user.
                IndicatingDoctor = RadiologyTech = attendingDoctor;
                return;
            }

            var defaultDoctorGuid = _siteManager.DefaultUserGuid;
            // When the site has no default user or its Guid is empty, the technician keeps the
            // constructor default and the indicating doctor stays unset.
            if (defaultDoctorGuid == null || defaultDoctorGuid == Guid.Empty) return;

            // The default user is fetched directly and is not checked against the
            // IndicatingDoctors or RadiologyTechs lists, so it may not appear among the selectable
            // items.
            var defDoctor   = _userManager.GetUserModel(_siteManager.DefaultUserGuid.Value);
            RadiologyTech   = defDoctor;
            IndicatingDoctor = defDoctor;
        }
    }
}
