/*
 * Maps HardwareComponentDto to the OwsHardwareComponent table with Fluent NHibernate: three value
 * columns, an identity key, a many-to-many link to hardware sets and the active, deleted and
 * deletion-date columns. Every member is selected by an expression tree built from a reflected
 * property getter and the one shared parameter, not by a lambda literal.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    /// <summary>
    /// NHibernate component mapping for HardwareComponentDto under the SQLite database provider.
    /// </summary>
    public class HardwareComponentMapping : ClassMap<HardwareComponentDto>
    {
        /// <summary>
        /// Inserts NHibernate component mapping.
        /// </summary>
        public HardwareComponentMapping()
        {
            #region Values

            Table($@"OwsHardwareComponent");

            // Each lambda below declares this same parameter, so reusing one instance keeps every
            // body and its parameter in agreement.
            var x = Expression.Parameter(typeof(HardwareComponentDto), "x");

            // No Convert here, so the property must be a reference type; a value-type body would
            // make Expression.Lambda throw when cast to a Func returning object.
            Map(Expression.Lambda<Func<HardwareComponentDto, object>>(Expression.Property(x, typeof(HardwareComponentDto).GetProperty(nameof(HardwareComponentDto.Name)).GetMethod), x));

            Map(Expression.Lambda<Func<HardwareComponentDto, object>>(Expression.Property(x, typeof(HardwareComponentDto).GetProperty(nameof(HardwareComponentDto.SerialNumber)).GetMethod), x));

            Map(Expression.Lambda<Func<HardwareComponentDto, object>>(Expression.Property(x, typeof(HardwareComponentDto).GetProperty(nameof(HardwareComponentDto.ComponentType)).GetMethod), x)).Length(350);

            #endregion

            #region Keys

            // The getter comes from DtoBase, and Convert boxes the value to fit the
            // object-returning Func; Identity lets the database assign the key on insert.
            Id(Expression.Lambda<Func<HardwareComponentDto, Object>>(Expression.Convert(Expression.Property(x, typeof(DtoBase).GetProperty(nameof(HardwareComponentDto.Key)).GetMethod), typeof(Object)), x)).Column("HardwareComponentId").Default(0).GeneratedBy.Identity();

            #endregion

            #region Relational Components

            // Inverse means this side writes no rows to HardwareSetHardwareComponent, so the link
            // is persisted from the HardwareSetDto side's mapping.
            HasManyToMany(Expression.Lambda<Func<HardwareComponentDto, IEnumerable<HardwareSetDto>>>(Expression.Property(x, typeof(HardwareComponentDto).GetProperty(nameof(HardwareComponentDto.HardwareSets)).GetMethod), x))
                .Table("HardwareSetHardwareComponent")
                .ParentKeyColumn("HardwareComponentId")
                .ChildKeyColumn("HardwareSetId")
                .Inverse();

            #endregion

            #region Utility

            // The getters for these utility columns are taken from base types, each boxed with
            // Convert like the key.
            Map(Expression.Lambda<Func<HardwareComponentDto, Object>>(Expression.Convert(Expression.Property(x, typeof(DtoStandardBase).GetProperty(nameof(HardwareComponentDto.Guid)).GetMethod), typeof(Object)), x));

            Map(Expression.Lambda<Func<HardwareComponentDto, Object>>(Expression.Convert(Expression.Property(x, typeof(ActiveDtoStandardBase).GetProperty(nameof(HardwareComponentDto.IsActive)).GetMethod), typeof(Object)), x)).Not.Nullable();

            Map(Expression.Lambda<Func<HardwareComponentDto, Object>>(Expression.Convert(Expression.Property(x, typeof(DtoStandardBase).GetProperty(nameof(HardwareComponentDto.IsDeleted)).GetMethod), typeof(Object)), x)).Not.Nullable();

            Map(Expression.Lambda<Func<HardwareComponentDto, Object>>(Expression.Convert(Expression.Property(x, typeof(DtoStandardBase).GetProperty(nameof(HardwareComponentDto.DeletionDate)).GetMethod), typeof(Object)), x)).Nullable();

            #endregion
        }
    }
}
