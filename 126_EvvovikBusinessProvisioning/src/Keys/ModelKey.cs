/*
 * Supplies model key strings, each property returning its own name through nameof, so a key always
 * matches its identifier even after a rename.
 */
namespace Evvovik.Business.Provisioning.Keys
{
    public static class ModelKey
    {
        public static string TransferLegacyDatabase
        {
            get { return nameof(TransferLegacyDatabase); }
        }

        public static string DatabaseMigration
        {
            get { return nameof(DatabaseMigration); }
        }

        public static string GeneratePreviews
        {
            get { return nameof(GeneratePreviews); }
        }
    }
}
