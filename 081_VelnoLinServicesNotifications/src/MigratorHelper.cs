/*
 * Scans every assembly loaded in an application domain for concrete INotification types and
 * creates an instance of each one that also implements IMigrator, using Activator.CreateInstance.
 * GetMigratorsInCurrentDomain fills caller-supplied lists with both the notification types and the
 * migrators, while the GetMigrators extension returns only the migrators.
 */
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
namespace VelnoLin.Services.Notifications;
public static class MigratorHelper
{
    public static void GetMigratorsInCurrentDomain(List<Type> notificationTypes, List<IMigrator> migrators)
    {
        foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            // The IsInterface test cancels out, so this keeps only non-interface INotification
            // types; abstract types are skipped as CreateInstance cannot build them.
            var loadedTypes = loadedAssembly.GetTypes().Where((Type type) => (typeof(INotification).IsAssignableFrom(type) || type.IsInterface) && !type.IsInterface && !type.IsAbstract);
            if (loadedTypes.Any())
            {
                // Every matching type is recorded, migrator or not; the lists are only appended
                // to, never cleared, so repeated calls add duplicates.
                notificationTypes.AddRange(loadedTypes);
				foreach (var loadedType in loadedTypes)
				{
	                var migrator = typeof(IMigrator).IsAssignableFrom(loadedType) ? ((IMigrator)Activator.CreateInstance(loadedType)) : null;
	                if (migrator != null)
	                {
	                    migrators.Add(migrator);
	                }
				}
			}
        }
    }
    public static List<IMigrator> GetMigrators(this AppDomain appDomain)
    {
        var migrators = new List<IMigrator>();
        foreach (var loadedAssembly in appDomain.GetAssemblies())
        {
            // Same filter as above, but ToList evaluates it once, whereas the deferred query above
            // is rerun by Any, AddRange and the loop.
            var loadedTypes = loadedAssembly.GetTypes().Where(type => (typeof(INotification).IsAssignableFrom(type) || type.IsInterface) && !type.IsInterface && !type.IsAbstract).ToList();
            if (loadedTypes.Any())
            {
				foreach (var loadedType in loadedTypes)
				{
	                var migrator = typeof(IMigrator).IsAssignableFrom(loadedType) ? (IMigrator)Activator.CreateInstance(loadedType) : null;
	                if (migrator != null)
	                {
	                    migrators.Add(migrator);
	                }
				}
			}
        }
        return migrators;
    }
}
