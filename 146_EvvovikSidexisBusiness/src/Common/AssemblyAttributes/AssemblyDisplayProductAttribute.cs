/*
 * Assembly-level attribute that stores a product display string given at declaration and exposes
 * it through a property only the constructor sets.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.AssemblyAttributes;

[AttributeUsage(AttributeTargets.Assembly)]
public class AssemblyDisplayProductAttribute : Attribute
{
    #region Properties

    /// <summary>
    /// Stored exactly as passed, with no null or empty check.
    /// </summary>
    public string Product { get; private set; }

    #endregion

    #region Constructor

    public AssemblyDisplayProductAttribute(string product)
    {
        Product = product;
    }

    #endregion
}
