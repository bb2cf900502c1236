/*
 * Maps FindingDto onto the "Finding" table through FluentNHibernate, building each property
 * accessor as an expression tree from reflected PropertyInfo objects instead of lambda literals.
 * Key, Guid, IsDeleted and DeletionDate are looked up on the base types DtoBase and
 * DtoStandardBase, and the rest on FindingDto.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using System;
using System.Text;
using System.Linq.Expressions;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    /// <summary>
    /// This class is a Mapper to map DTO-Classes <see cref="FindingDto" /> into tables of a Database
    /// </summary>
    public class FindingMapping : ClassMap<FindingDto>
    {
        /// <summary>
        /// If any GetProperty call finds no property, it returns null and Expression.Property
        /// throws, so a renamed property fails when the mapping is built.
        /// </summary>
        public FindingMapping()
        {
            Table("Finding");

            var param = Expression.Parameter(typeof(FindingDto), "x");
            // Expression.Convert boxes the Key value so the body matches Func<FindingDto, object>;
            // Identity means the database assigns Id on insert.
            Id(Expression.Lambda<Func<FindingDto, object>>(Expression.Convert(Expression.Property(param, typeof(DtoBase).GetProperty("Key")), typeof(object)), param))
                .Default(0)
                .Column("Id")
                .GeneratedBy.Identity();

            param = Expression.Parameter(typeof(FindingDto), "x");
            // Guid must be present on every row.
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Convert(Expression.Property(param, typeof(DtoStandardBase).GetProperty("Guid")), typeof(object)), param)).Not.Nullable();

            param = Expression.Parameter(typeof(FindingDto), "x");
            // There is no Convert here, which Expression.Lambda accepts only for a reference-type
            // body; the same holds for Description, Title and ImageFilePath.
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Property(param, typeof(FindingDto).GetProperty("AnatomicRegions")), param));
            param = Expression.Parameter(typeof(FindingDto), "x");
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Convert(Expression.Property(param, typeof(FindingDto).GetProperty("CreationTimeStamp")), typeof(object)), param));
            param = Expression.Parameter(typeof(FindingDto), "x");
            // int.MaxValue lifts the default string length limit so long descriptions are stored.
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Property(param, typeof(FindingDto).GetProperty("Description")), param)).Length(int.MaxValue);
            param = Expression.Parameter(typeof(FindingDto), "x");
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Property(param, typeof(FindingDto).GetProperty("Title")), param));

            param = Expression.Parameter(typeof(FindingDto), "x");
            // These related ids are mapped as plain scalar columns, not as entity references.
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Convert(Expression.Property(param, typeof(FindingDto).GetProperty("AssociatedMediaId")), typeof(object)), param));
            param = Expression.Parameter(typeof(FindingDto), "x");
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Convert(Expression.Property(param, typeof(FindingDto).GetProperty("PatientId")), typeof(object)), param));
            param = Expression.Parameter(typeof(FindingDto), "x");
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Convert(Expression.Property(param, typeof(FindingDto).GetProperty("ResponsibleDoctorId")), typeof(object)), param));
            param = Expression.Parameter(typeof(FindingDto), "x");
            // IsDeleted is required, while DeletionDate may stay null until a row is marked
            // deleted.
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Convert(Expression.Property(param, typeof(DtoStandardBase).GetProperty("IsDeleted")), typeof(object)), param)).Not.Nullable();
            param = Expression.Parameter(typeof(FindingDto), "x");
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Convert(Expression.Property(param, typeof(DtoStandardBase).GetProperty("DeletionDate")), typeof(object)), param)).Nullable();
            param = Expression.Parameter(typeof(FindingDto), "x");
            Map(Expression.Lambda<Func<FindingDto, object>>(Expression.Property(param, typeof(FindingDto).GetProperty("ImageFilePath")), param)).Nullable();
        }
    }
}
