/*
 * Exception type whose three constructors pass their arguments unchanged to the matching Exception
 * constructors.
 */
using System;

namespace Evvovik.Quatato.Utilities;

/// <summary>
/// Summary description for QuatatoException
/// </summary>
public class QuatatoException : Exception
{
    public QuatatoException()
    { }

	public QuatatoException(string message)
		: base(message)
	{ }

    public QuatatoException(string message, Exception innerException)
        : base(message, innerException)
    { }
}
