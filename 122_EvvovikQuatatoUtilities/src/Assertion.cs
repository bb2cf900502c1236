using System;

namespace Evvovik.Quatato.Utilities;

/// <summary>
/// Container for a single assertion.
/// 
/// </summary>
public class Assertion
{
    #region Public Methods
    /// <summary>
    /// Fires an assertion if the condition is false.
    /// </summary>
    /// <param name="condition">
    /// A System.Boolean containing the condition to assert.
    /// </param>
    /// <param name="message">
    /// A System.String containing the message to display if the Assert fails.
    /// </param>
    /// <remarks>
    /// The Assert throws an exception with the specified message if the
    /// assertion fails.
    /// </remarks>
    public static void Assert(bool condition, string message)
    {
        // Check the condition
        if (condition) return;

        // Throw an exception with the specified message
        throw new Exception(message);
    }
    #endregion
}
