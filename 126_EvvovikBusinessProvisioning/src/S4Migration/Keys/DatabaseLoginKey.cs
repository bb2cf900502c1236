/*
 * Login keys are literals, two of them differing from their property names, so renaming changes no
 * value.
 */
namespace Evvovik.Business.Provisioning.S4Migration.Keys
{
    public static class DatabaseLoginKey
    {
        public static string SidexisAdmin => "SxAdmin";
        public static string S4DBAdmin => "S4DBAdmin";
        public static string S4DBUser => "S4DBUser";
        public static string SidexisUser => "SxUser";
    }
}
