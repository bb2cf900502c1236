/*
 * A FluentNHibernate property convention that picks out DateTime properties and maps them with the
 * custom type named "Timestamp" instead of the default mapping.
 */
namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    using FluentNHibernate.Conventions;
    using FluentNHibernate.Conventions.Instances;
    using System;

    public class TimestampTypeConvention : IPropertyConvention, IPropertyConventionAcceptance
    {
        public void Accept(FluentNHibernate.Conventions.AcceptanceCriteria.IAcceptanceCriteria<FluentNHibernate.Conventions.Inspections.IPropertyInspector> criteria)
        {
            criteria.Expect(x => x.Type == typeof(DateTime));
        }

        public void Apply(IPropertyInstance instance)
        {
            // This runs only for properties that passed Accept, so properties of any other type
            // keep their default mapping.
            instance.CustomType("Timestamp");
        }
    }
}
