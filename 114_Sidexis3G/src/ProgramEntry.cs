using System;

/// <summary>
/// Main-Class of this Application
/// </summary>
class ProgramEntry
{
    /// <summary>
    /// WPF and Windows Forms UI require a single-threaded apartment thread.
    /// </summary>
    [STAThread]
    [System.LoaderOptimizationAttribute(System.LoaderOptimization.MultiDomainHost)]
    public static void Main(string[] args)
    {
        Sidexis3G.App.Main(args);
    }
}
