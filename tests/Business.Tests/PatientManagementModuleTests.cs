using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.PatientManagement;
using Evvovik.PatientManagement.Model;
using Evvovik.RawDataEraser.Client;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.MediaSession;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Services.Common.Contracts;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using Xunit;

namespace Business.Tests
{
    public class PatientManagementModuleTests
    {
        private static readonly DateTime BirthDate = new DateTime(1970, 5, 17);

        private readonly PatientStore _patients = new PatientStore();
        private readonly List<object> _performed = new List<object>();
        private readonly PatientManagementModel _model;

        public PatientManagementModuleTests()
        {
            var patientManager = new PatientManager(_patients, ProxyFake<IMediaBaseDataService>.Create(), null);
            // The workflows and the UI service are created without constructors; these tests do
            // not reach them.
            _model = new PatientManagementModel(
                patientManager,
                ProxyFake<IPatientRegistrationManager>.Create(),
                ProxyFake<IOrderManager>.Create(),
                ProxyFake<IOrderProcessor>.Create(),
                ProxyFake<IWorkflowManager>.Create(("CanPerformWorkflowStep", args => true), ("PerformWorkflowStep", args => { _performed.AddRange(args); return null; })),
                ProxyFake<ILocker>.Create(("AcquireAsync", args => Task.FromResult(ProxyFake<ILockContainer>.Create()))),
                ProxyFake<IDeviceManager>.Create(),
                ProxyFake<IMediaBaseDescriptorManager>.Create(),
                ProxyFake<IViewsetQueryService>.Create(),
                ProxyFake<IOwsCategorizedConfiguration>.Create(),
                ProxyFake<IConfirmMessageController>.Create(),
                (OpenPatientAndShowMediaWorkflow)FormatterServices.GetUninitializedObject(typeof(OpenPatientAndShowMediaWorkflow)),
                (RestoreSessionClientWorkflow)FormatterServices.GetUninitializedObject(typeof(RestoreSessionClientWorkflow)),
                (PatientManagementUiInteractionService)FormatterServices.GetUninitializedObject(typeof(PatientManagementUiInteractionService)));
        }

        /// <summary>
        /// All stored patients share one birth date, so names and card id decide duplicates.
        /// </summary>
        private PatientDto Store(string firstName, string lastName, string cardId = null)
        {
            return _patients.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = firstName, LastName = lastName, BirthDate = BirthDate, CardId = cardId });
        }

        [Fact]
        public async Task NewPatient_WithTheNamesAndCardIdOfAStoredOne_IsDuplicatedAndItsCardIdTaken()
        {
            Store("Anna", "Berg", "C17");
            // A null patient starts the edit of a new one.
            var editModel = await _model.BeginEditAsync((IPatientModel)null);
            // Surrounding spaces and case do not keep this name apart from "Anna".
            editModel.FirstName.Set(" anna ");
            editModel.LastName.Set("Berg");
            editModel.BirthDate.Set(BirthDate);
            editModel.CardId.Set("C17");

            var impediments = await _model.CanSavePatientAsync(editModel, CancellationToken.None);

            Assert.Contains(BasicPatientManagementImpediments.PatientDuplicated, impediments);
            Assert.Contains(BasicPatientManagementImpediments.PatientCardIdNotUnique, impediments);
            _model.EndEdit(editModel);
        }

        [Fact]
        public async Task StoredPatient_IsNoDuplicateOfItself_ButAFutureBirthDateAndSpecialCharactersAreRefused()
        {
            var stored = Store("Anna", "Berg", "C17");
            var patient = _model.TryGetPatient(stored.Guid);
            var editModel = await _model.BeginEditAsync(patient);

            // A stored patient is neither a duplicate of itself nor a holder of its own card id.
            Assert.Empty(await _model.CanSavePatientAsync(editModel, CancellationToken.None));

            // Tomorrow is a future birth date; the hyphen counts as a special character.
            editModel.BirthDate.Set(DateTime.Today.AddDays(1));
            editModel.CardId.Set("C-17");
            var impediments = (await _model.CanSavePatientAsync(editModel, CancellationToken.None)).ToList();

            Assert.Contains(BasicPatientManagementImpediments.InvalidBirthDate, impediments);
            Assert.Contains(BasicPatientManagementImpediments.InvalidCardId, impediments);
            Assert.DoesNotContain(BasicPatientManagementImpediments.PatientDuplicated, impediments);
            _model.EndEdit(editModel);
        }

        [Fact]
        public async Task Patient_IsAmbiguousWhenAnotherHasTheShownData_UnlessAShownCardIdTellsThemApart()
        {
            var first = Store("Anna", "Berg", "C17");
            Store("Anna", "Berg");
            Store("Lena", "Berg");
            var patient = _model.TryGetPatient(first.Guid);
            // Says which fields are shown; ambiguity is judged on the shown ones only.
            var namesAndBirthDate = new Dictionary<string, bool> { ["FirstName"] = true, ["LastName"] = true, ["BirthDate"] = true, ["CardId"] = false };
            var withCardId = new Dictionary<string, bool>(namesAndBirthDate) { ["CardId"] = true };

            // The second Anna Berg matches on names and birth date; with the card id shown, C17
            // against none tells them apart.
            Assert.True(await _model.IsAmbiguousAsync(patient, namesAndBirthDate, CancellationToken.None));
            Assert.False(await _model.IsAmbiguousAsync(patient, withCardId, CancellationToken.None));

            var lena = _model.TryGetPatient(_patients.Stored.Single(p => p.FirstName == "Lena").Guid);
            // Lena differs by first name, so no other patient shares her shown data.
            Assert.False(await _model.IsAmbiguousAsync(lena, namesAndBirthDate, CancellationToken.None));
        }

        [Fact]
        public async Task EditorSavePath_StoredPatientKeepsItsCardId_ANewOneWithItIsRefused_AndEndEditStores()
        {
            var stored = Store("Anna", "Berg", "C17");
            // The editor makes its own screen model; it acts through the registered one's managers.
            var editorModel = new PatientManagementModel();
            var patient = editorModel.TryGetPatient(stored.Guid);
            // The edit instance starts empty and takes its values from the patient.
            var editModel = patient.GetEditInstance();
            editModel.InitializeFrom(patient);
            editModel.InsuranceNumber.Set("INS-9");

            Assert.Empty(await (await editorModel.GetPatientAsync(editModel)).GetImpedimentsAsync());
            Assert.Empty(patient.TryUpdate(editModel, true));
            patient.EndEdit(editModel);
            // EndEdit writes the change to the store.
            Assert.Equal("INS-9", _patients.Stored.Single(p => p.Guid == stored.Guid).InsuranceNumber);

            var newPatient = await editorModel.CreatePatientAsync();
            var newEditModel = newPatient.GetEditInstance();
            newEditModel.InitializeFrom(newPatient);
            newEditModel.FirstName.Set("Lena");
            newEditModel.LastName.Set("Kuhn");
            newEditModel.BirthDate.Set(BirthDate);
            newEditModel.CardId.Set("C17");

            Assert.Contains(BasicPatientManagementImpediments.PatientCardIdNotUnique, await (await editorModel.GetPatientAsync(newEditModel)).GetImpedimentsAsync());
            // With true the card id check refuses the new patient; with false no impediment is
            // returned.
            Assert.Equal(new[] { BasicPatientManagementImpediments.PatientCardIdNotUnique }, ((IPatientModel)null).TryUpdate(newEditModel, true));
            Assert.Empty(((IPatientModel)null).TryUpdate(newEditModel, false));
            editorModel.Dispose(newEditModel);
        }

        [Fact]
        public async Task NewPatient_SavedAsTheEditorSavesIt_IsTheOneTheCreatePathRegisters()
        {
            // The editor commits a new patient with no patient of its own and closes with what EndEdit returns; the
            // management view model's create path registers that patient (the editor itself needs WPF).
            var editorModel = new PatientManagementModel();
            var newPatient = await editorModel.CreatePatientAsync();
            var editModel = newPatient.GetEditInstance();
            editModel.InitializeFrom(newPatient);
            editModel.FirstName.Set("Lena");
            editModel.LastName.Set("Kuhn");
            editModel.BirthDate.Set(BirthDate);

            // Ending the edit with no patient stores the new one and returns it.
            var saved = ((IPatientModel)null).EndEdit(editModel);
            _model.RegisterAndShowExposurePhase(saved);

            // Registering does not store a second copy.
            var stored = Assert.Single(_patients.Stored);
            Assert.Equal(stored.Guid, saved.Guid);
            // The first argument performed is the registration payload, and it carries the stored
            // guid.
            Assert.Equal(stored.Guid, Assert.IsType<RegisterPatientPayload>(_performed.First()).PatientGuid);
        }

        [Fact]
        public void InternalEraser_RunsTheCategoryOfTheGuidThroughTheEraser()
        {
            var keep = new RawDataCategoryDatagram { Guid = Guid.NewGuid(), Title = "Keep", EffectivePeriodInDays = 30 };
            var erase = new RawDataCategoryDatagram { Guid = Guid.NewGuid(), Title = "Erase", EffectivePeriodInDays = 7 };
            var runs = new List<object[]>();
            var eraser = ProxyFake<IEraser>.Create(
                ("SupportsBackup", args => true),
                ("RunNow", args => { runs.Add(args); return null; }));
            var viewModel = new InternalEraserViewModel(eraser, new EraserDatagram { Guid = Guid.NewGuid(), RawDataCategories = new List<RawDataCategoryDatagram> { keep, erase } });

            viewModel.RunNow(true, @"D:\backup", erase.Guid, null);

            var run = Assert.Single(runs);
            Assert.Equal(true, run[0]);
            Assert.Equal(@"D:\backup", run[1]);
            // The eraser receives the category object itself, found by its guid among the
            // datagram's categories.
            Assert.Same(erase, run[2]);
        }

        /// <summary>Keeps patient records in memory and searches them by equal property values.</summary>
        private sealed class PatientStore : IPatientDataService
        {
            public List<PatientDto> Stored { get; } = new List<PatientDto>();

            public PatientDto GetByKey(int key) => Stored.FirstOrDefault(p => p.Key == key)?.Clone();

            public PatientDto GetByGuid(Guid guid) => Stored.FirstOrDefault(p => p.Guid == guid)?.Clone();

            public IList<PatientDto> SearchPatients(QueryList query, int pageSize, int pageIndex, bool includeDeleted = false) =>
                Search(query, includeDeleted).Select(p => p.Clone()).ToList();

            /// <summary>
            /// Counts deleted patients too.
            /// </summary>
            public int PostPatientQueryCount(QueryList query) => Search(query, true).Count();

            public PatientDto Save(PatientDto patient)
            {
                var copy = patient.Clone();
                // Saving replaces any record with the same guid.
                Stored.RemoveAll(p => p.Guid == copy.Guid);
                if (copy.Key == 0)
                {
                    // Key 0 marks a new record, which gets the highest key plus one (keys 1 and 3
                    // give 4), or 1 in an empty store.
                    copy.Key = Stored.Count == 0 ? 1 : Stored.Max(p => p.Key) + 1;
                }

                Stored.Add(copy);
                return copy.Clone();
            }

            public void Delete(int key) => Stored.RemoveAll(p => p.Key == key);

            private IEnumerable<PatientDto> Search(QueryList query, bool includeDeleted) =>
                Stored.Where(record => (includeDeleted || !record.IsDeleted)
                                       && query.QueryElements.All(element => Equals(typeof(PatientDto).GetProperty(element.Key).GetValue(record), element.Value)));
        }
    }
}
