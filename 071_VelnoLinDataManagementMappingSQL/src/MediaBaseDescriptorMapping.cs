/*
 * Maps MediaBaseDescriptorDto to the MediaBaseDescriptor table for FluentNHibernate. The
 * constructor registers the key, the scalar columns and one localization collection. Each
 * registration builds its property selector as a hand-made expression tree rather than a plain
 * lambda. The tree finds the getter by name through reflection, with both public and non-public
 * flags, so non-public getters are matched as well. If a property is renamed, GetMethod returns
 * null and Expression.Property throws when the constructor runs.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Mapping.Types;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
   /// <summary>
   /// Registrations are order-independent. Each block in its own braces only scopes the parameter
   /// x, so every block can reuse the same name.
   /// </summary>
   public class MediaBaseDescriptorMapping : ClassMap<MediaBaseDescriptorDto>
   {
      public MediaBaseDescriptorMapping()
      {
         // Every column mapped below lives in this table.
         Table("MediaBaseDescriptor");
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // The key getter is found on DtoBase, not on the DTO, so the identifier comes from the
            // shared base type. Convert boxes the getter's result so the body fits
            // Func<MediaBaseDescriptorDto, object>. Identity generation leaves the value to the
            // database on insert.
            Id(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Convert(Expression.Property(x, typeof(DtoBase).GetMethod("get_Key", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), typeof(object)), new ParameterExpression[] { x })).Column("MediaBaseDescriptorId").Default(0).GeneratedBy.Identity();
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // MediaClassificationStringType controls how Classification is written to and read
            // from a column limited to 128 characters. Insert and Update keep the column in both
            // statements.
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_Classification", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), typeof(object)), new ParameterExpression[] { x })).CustomType(typeof(MediaClassificationStringType)).Insert().Update().Length(128);
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // No Convert is applied here, so the getter's result is used as the object body
            // directly. The column is declared unique and non-null, so two descriptors may not
            // share a LogicalName.
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_LogicalName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), new ParameterExpression[] { x })).Unique().Not.Nullable();
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // Localization rows point back through their MediaDescriptorId column. Inverse leaves
            // that foreign key to the localization side, so each localization needs its parent set
            // before saving. AllDeleteOrphan saves and deletes localizations with the descriptor,
            // and deletes any localization removed from the collection.
            HasMany(Expression.Lambda<Func<MediaBaseDescriptorDto, IEnumerable<MediaBaseDescriptorLocalizationDto>>>(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_Localizations", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), new ParameterExpression[] { x })).KeyColumn("MediaDescriptorId").Inverse().Cascade.AllDeleteOrphan();
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // No column name or type is given, so FluentNHibernate's defaults for this property
            // apply.
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_DefaultAnatomicRegions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), new ParameterExpression[] { x })).Insert().Update();
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // DeletionDate may be empty, while IsDeleted below must always hold a value.
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_DeletionDate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), typeof(object)), new ParameterExpression[] { x })).Nullable();
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_IsDeleted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), typeof(object)), new ParameterExpression[] { x })).Not.Nullable();
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // The column is named MediaCategory rather than after the property, and is stored
            // through MediaCategoryStringType.
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_Category", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), typeof(object)), new ParameterExpression[] { x })).Column("MediaCategory").CustomType(typeof(MediaCategoryStringType)).Insert().Update().Not.Nullable();
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_IsDisplayable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), typeof(object)), new ParameterExpression[] { x })).Not.Nullable();
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // IsDisplayable and IsXRay are both required columns boxed the same way.
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_IsXRay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), typeof(object)), new ParameterExpression[] { x })).Not.Nullable();
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // ClassicTakeType is used without Convert and is limited to 128 characters.
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_ClassicTakeType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), new ParameterExpression[] { x })).Length(128);
         }
         {
            var x = Expression.Parameter(typeof(MediaBaseDescriptorDto), "x");
            // The IconPath property is stored in a column named IconUri, so queries against the
            // table must use that name.
            Map(Expression.Lambda<Func<MediaBaseDescriptorDto, object>>(Expression.Property(x, typeof(MediaBaseDescriptorDto).GetMethod("get_IconPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[0], null)), new ParameterExpression[] { x })).Column("IconUri");
         }
      }
   }
}
