/*
 * Immutable patient snapshot for API consumers, copied from a patient model at construction. Sex
 * is converted by the Extensions mapper, which throws for unlisted values.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.DomainModel
{
    public class PatientSummary : IPatientForOrderSummary
    {
        public PatientSummary(IPatientModel patientModel, bool? isPatientPregnant = null)
        {
            // The Guid is read through an IIdentifyable cast, which throws if the model does not
            // implement that interface.
            Guid = ((IIdentifyable)patientModel).Guid;
            FirstName = patientModel.FirstName;
            LastName = patientModel.LastName;
            Sex = patientModel.Sex.ToApi();
            BirthDate = patientModel.BirthDate;
            // An unknown pregnancy status is reported as not pregnant. This covers null, which is
            // also the default when the argument is omitted.
            IsPatientPregnant = isPatientPregnant ?? false;
            CardId = patientModel.CardId;
        }

        public Guid Guid { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string CardId { get; private set; }
        public Evvovik.Api.Common.V2.DomainModel.Sex Sex { get; private set; }
        public DateTime? BirthDate { get; private set; }

        public bool IsPatientPregnant { get; private set; }
    }
}
