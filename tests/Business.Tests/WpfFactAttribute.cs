using System;
using System.Reflection;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// A test that needs WPF (PresentationCore), which Mono does not have: there the test is skipped;
    /// it runs where WPF is installed.
    /// </summary>
    internal sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            try
            {
                Assembly.Load("PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            }
            catch (Exception)
            {
                Skip = "Needs WPF (PresentationCore), which this runtime does not have.";
            }
        }
    }
}
