using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.IO;
using Evvovik.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Extensions
{
    /// <summary>
    /// Turns the models' values into the records of a restart file and back.
    /// </summary>
    public static class ProvisioningDtoExtensions
    {
        public static VersionDescriptorDto ToVersionDescriptorDto(this VersionDescriptor source)
        {
            // A null descriptor maps to null.
            return source == null ? null : new VersionDescriptorDto
            {
                Package = source.Package, PackageId = source.PackageId, Version = source.Version, VersionId = source.VersionId, Tenant = source.Tenant
            };
        }

        public static VersionDescriptor ToVersionDescriptor(this VersionDescriptorDto source)
        {
            // A null record maps to null.
            return source == null ? null : new VersionDescriptor
            {
                Package = source.Package, PackageId = source.PackageId, Version = source.Version, VersionId = source.VersionId, Tenant = source.Tenant
            };
        }

        public static ShareCredentialDto ToShareCredentialDto(this ShareCredentialDescriptor source)
        {
            // source itself must not be null; a missing account leaves all three account fields
            // null.
            var account = source.WindowsAccountDescriptor;
            // SID, well-known type and name are all written; reading uses the first one present in
            // that order.
            return new ShareCredentialDto
            {
                AccountSid = account?.SecurityIdentifier?.Value,
                WellKnownSidType = account?.WellKnownSidType?.ToString(),
                AccountName = account?.AccountName,
                FileSystemRights = source.FileSystemRights
            };
        }

        public static ShareCredentialDescriptor ToShareCredentialDescriptor(this ShareCredentialDto source)
        {
            WindowsAccountDescriptor account;
            if (!string.IsNullOrEmpty(source.AccountSid))
            {
                account = new WindowsAccountDescriptor(new SecurityIdentifier(source.AccountSid));
            }
            else if (!string.IsNullOrEmpty(source.WellKnownSidType))
            {
                // Parses the enum name that ToShareCredentialDto wrote; an unknown name throws
                // ArgumentException.
                account = new WindowsAccountDescriptor((WellKnownSidType)Enum.Parse(typeof(WellKnownSidType), source.WellKnownSidType));
            }
            else
            {
                account = new WindowsAccountDescriptor(source.AccountName);
            }

            // AccessControlType isn't stored in the record, so reading always gives Allow.
            return new ShareCredentialDescriptor { WindowsAccountDescriptor = account, FileSystemRights = source.FileSystemRights, AccessControlType = AccessControlType.Allow };
        }

        public static IEnumerable<AnalyzedProvisioningJobDescriptorInfo> ToAnalyzedProvisioningJobDescriptorInfo(this IEnumerable<AnalyzedProvisioningJobDescriptorDto> source)
        {
            // A null sequence gives an empty one. The mapping is lazy and runs on enumeration.
            return (source ?? Enumerable.Empty<AnalyzedProvisioningJobDescriptorDto>()).Select(dto => new AnalyzedProvisioningJobDescriptorInfo
            {
                ProvisioningJobBelongsToDifferentServer = dto.ProvisioningJobBelongsToDifferentServer,
                ProvisioningJobDescriptor = dto.ProvisioningJobDescriptor,
                ProvisioningJobVersion = dto.ProvisioningJobVersion
            });
        }

        public static IEnumerable<AnalyzedProvisioningJobDescriptorDto> ToAnalyzedProvisioningJobDescriptorDto(this IEnumerable<AnalyzedProvisioningJobDescriptorInfo> source)
        {
            // A null sequence gives an empty one. The mapping is lazy and runs on enumeration.
            return (source ?? Enumerable.Empty<AnalyzedProvisioningJobDescriptorInfo>()).Select(info => new AnalyzedProvisioningJobDescriptorDto
            {
                ProvisioningJobBelongsToDifferentServer = info.ProvisioningJobBelongsToDifferentServer,
                ProvisioningJobDescriptor = info.ProvisioningJobDescriptor,
                ProvisioningJobVersion = info.ProvisioningJobVersion
            });
        }

        public static DuplicatePatients ToDuplicatePatientsInfo(this DuplicatePatientsRestartDto source)
        {
            if (source == null)
            {
                // A missing record reads as no duplicates.
                return DuplicatePatients.Empty;
            }

            // Missing examples read as none. The total comes from the record on its own, so it may
            // exceed the number of examples.
            return new DuplicatePatients((source.DuplicatePatientExamples ?? new DuplicatePatientRestartDto[0]).Select(dto => new DuplicatePatient
            {
                Guid = dto.Guid, PatientId = dto.PatientId, FirstName = dto.FirstName, LastName = dto.LastName, BirthDate = dto.BirthDate, CardId = dto.CardId
            }), source.DuplicatePatientsAmount);
        }

        public static DuplicatePatientsRestartDto ToDuplicatePatientsRestartDto(this DuplicatePatients source)
        {
            // A null value is written as the empty record; the examples are copied to an array at
            // once.
            source = source ?? DuplicatePatients.Empty;
            return new DuplicatePatientsRestartDto
            {
                DuplicatePatientExamples = source.DuplicatePatientExamples.Select(patient => new DuplicatePatientRestartDto
                {
                    Guid = patient.Guid, PatientId = patient.PatientId, FirstName = patient.FirstName, LastName = patient.LastName, BirthDate = patient.BirthDate, CardId = patient.CardId
                }).ToArray(),
                DuplicatePatientsAmount = source.DuplicatePatientsTotalAmount
            };
        }
    }
}
