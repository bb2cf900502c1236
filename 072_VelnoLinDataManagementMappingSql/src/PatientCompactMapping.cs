/*
 * Maps the compact patient DTO onto the Patient table for NHibernate, pointing several properties
 * at differently named columns.
 */
namespace VelnoLin.Data.Management.Mapping.SqlServer
{
	using System;
	using FluentNHibernate.Mapping;
	using VelnoLin.Data.Dto;
	using VelnoLin.Data.Management.Mapping.Types;

	public class PatientCompactMapping : ClassMap<PatientCompactDto>
	{
		public PatientCompactMapping()
		{
			this.Table("Patient");
			// The key lives in PatientId and is generated by the database's native strategy.
			this.Id(x => x.Key).Default(0).Column("PatientId").GeneratedBy.Native();
			this.Map(x => x.Guid).Nullable();
			this.Map(x => x.PatientModified).Nullable();
			this.Map(x => x.EntityModified).Nullable();
			this.Map(x => x.EntryDate).Not.Nullable();
			// LatestMediaDate is stored in the LastDisplayed column.
			this.Map(x => x.LatestMediaDate).Nullable().Column("LastDisplayed");
			this.Map(x => x.CardId).Length(32).Nullable().Index("Patient_CardId");
			// The default is given as the literal "0" for the column definition.
			this.Map(x => x.IsCardIdExternal).Not.Nullable().Default("0");
			this.Map(x => x.DeletionDate).Nullable();
			this.Map(x => x.FirstName).Length(128).Not.Nullable();
			this.Map(x => x.LastName).Length(128).Not.Nullable();
			// Gender is read and written through GenderStringType into the ten-character Sex
			// column.
			this.Map(x => x.Gender).Column("Sex").Not.Nullable().Length(10).CustomType(typeof(GenderStringType));
			this.Map(x => x.InsuranceNumber).Length(256).Nullable().Column("SocialInsuranceNo");
			this.Map(x => x.BirthDate).Nullable().Column("Birthday");
			this.Map(x => x.BirthPlace).Length(200).Nullable();
			this.Map(x => x.AttendingDoctorId).Nullable().Column("DoctorId");
			this.Map(x => x.IsDeleted).Not.Nullable();
		}
	}
}
