/*
 * Maps QualityCheckSummaryDto onto the view OwsQualityCheckSummaryView through Fluent NHibernate.
 * The constructor registers one identifier, a series of scalar columns and one many-to-many media
 * collection. Each property is selected by an expression tree built by hand from a property getter
 * rather than by a lambda literal. Members inherited from DtoBase and DtoStandardBase are looked
 * up on those types, and the rest on the DTO itself. If GetMethod finds no getter of a given name,
 * it returns null and building that expression throws, so every getter named here must exist for
 * the mapping to be constructed.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto;
using System;
using System.Linq.Expressions;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    public class QualityCheckSummaryMapping : ClassMap<QualityCheckSummaryDto>
    {
        public QualityCheckSummaryMapping()
        {
            Table($"OwsQualityCheckSummaryView");
            // ReadOnly marks the class as immutable to NHibernate, so summaries loaded through
            // this mapping are not written back, which suits a view.
            ReadOnly();
            {
                // Each property sits in its own brace block so the parameter variable can reuse
                // the name dto. Expression.Property accepts the getter MethodInfo directly, here
                // the Key getter declared on DtoBase.
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                // Key is boxed with Expression.Convert because the lambda must return object. The
                // identifier is read from the column QualityCheckId instead of a column named
                // after the property.
                Id(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(DtoBase).GetMethod("get_Key")), typeof(object)), dto)).Column("QualityCheckId");
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                // Guid and IsDeleted come from DtoStandardBase, and their columns default to the
                // property names.
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(DtoStandardBase).GetMethod("get_Guid")), typeof(object)), dto)).Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(DtoStandardBase).GetMethod("get_IsDeleted")), typeof(object)), dto)).Not.Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                // There is no Convert here because Expression.Lambda only accepts a body that is
                // reference-assignable to object. So StandardName, HardwareSetName, Comment,
                // Description, DeviceName and DeviceLocation must be reference types, while every
                // other mapped property is boxed. Length(500) sets the declared column length.
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_StandardName")), dto)).Nullable().Length(500);
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_StandardGuid")), typeof(object)), dto)).Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_HardwareSetType")), typeof(object)), dto)).Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_HardwareSetGuid")), typeof(object)), dto)).Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_HardwareSetName")), dto)).Nullable().Length(500);
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_IsAcceptance")), typeof(object)), dto)).Not.Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_DeviceGuid")), typeof(object)), dto)).Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                // AcceptanceTestGuid reads from the column AcceptanceQualityCheckGuid. It is the
                // only scalar besides the identifier whose column name differs from its property
                // name.
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_AcceptanceTestGuid")), typeof(object)), dto)).Column("AcceptanceQualityCheckGuid").Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_CreationDate")), typeof(object)), dto)).Not.Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_Comment")), dto)).Nullable().Length(2048);
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                // Description is the only text column declared not nullable, and it shares the
                // 2048 length of the comment and device columns.
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_Description")), dto)).Not.Nullable().Length(2048);
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Convert(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_Interval")), typeof(object)), dto)).Nullable();
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_DeviceName")), dto)).Nullable().Length(2048);
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                Map(Expression.Lambda<Func<QualityCheckSummaryDto, object>>(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_DeviceLocation")), dto)).Nullable().Length(2048);
            }
            {
                var dto = Expression.Parameter(typeof(QualityCheckSummaryDto), "dto");
                // Media is loaded through the join table MediaBaseQualityCheck, which pairs this
                // summary's QualityCheckId with the MediaBaseId of each MediaBaseDto. Cascade.All
                // passes session operations on the summary on to its media items.
                HasManyToMany(Expression.Lambda<Func<QualityCheckSummaryDto, System.Collections.Generic.IEnumerable<MediaBaseDto>>>(Expression.Property(dto, typeof(QualityCheckSummaryDto).GetMethod("get_Media")), dto)).Table("MediaBaseQualityCheck").ParentKeyColumn("QualityCheckId").ChildKeyColumn("MediaBaseId").Cascade.All();
            }
        }
    }
}
