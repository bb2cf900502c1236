/*
 * Numbers database file and server entries 1 to 4; 0 names none.
 */
namespace Evvovik.SystemHealth.Contracts {

    public enum EnumDatabaseFileInfo {
        SidexisMdf = 1,
        SidexisLdf,
        TemdbMdf,
        ServerName
    }
}
