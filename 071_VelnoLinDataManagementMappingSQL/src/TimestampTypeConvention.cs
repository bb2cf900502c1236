/*
 * Gives DateTime entity properties NHibernate's Timestamp type; FluentNHibernate calls Apply only
 * on properties that pass Accept's criteria.
 */
using System;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.AcceptanceCriteria;
using FluentNHibernate.Conventions.Inspections;
using FluentNHibernate.Conventions.Instances;

namespace VelnoLin.Data.Management.Mapping.SQLite
{

    public class TimestampTypeConvention : IPropertyConvention, IPropertyConventionAcceptance
    {
        public void Accept(IAcceptanceCriteria<IPropertyInspector> criteria)
        {
            // Exact type match, so properties of any other type keep their default mapping.
            criteria.Expect(x => x.Type == typeof(DateTime));
        }

        public void Apply(IPropertyInstance instance)
        {
            instance.CustomType("Timestamp");
        }
    }
}
