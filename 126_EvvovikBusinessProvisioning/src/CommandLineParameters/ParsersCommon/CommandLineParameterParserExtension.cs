using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Business.Provisioning.CommandLineParameters.ParsersCommon
{
	/// <summary>
	/// Contains common functions necessary for parameter parsing operations.
	/// </summary>
	public static class CommandLineParameterParserExtension
	{
		/// <summary>
		/// Searches the command line parameters for a specific parameter and it's value.
		/// If the parameter or its value wasn't specified, null is returned.
		/// Additionally, the match is case-agnostic. 
		/// </summary>
		/// <param name="args">Command line parameters to scan.</param>
		/// <param name="parameterName">Name of the parameter being searched for.</param>
		/// <returns>
		/// The parameter value.
		/// Null if the parameter or its value wasn't in the command line string. 
		/// </returns>
		public static string TryGetParameterValueByName(this IEnumerable<string> args, string parameterName)
		{
			// Returns the token right after the first case-insensitive match of parameterName.
			// Null when the name is absent or is the last token. The next token is taken even if
			// it is itself a switch, e.g. {"/a", "/b"} searched for "/a" gives "/b".
			return args
				.SkipWhile(arg => !string.Equals(arg, parameterName, StringComparison.InvariantCultureIgnoreCase))
				.Skip(1)
				.Take(1)
				.FirstOrDefault();
		}

		/// <summary>
		/// Checks, if the input consists of a specific parameter or switch.
		/// Additionally, the match is case-agnostic.
		/// </summary>
		/// <param name="args">Command line parameters to scan.</param>
		/// <param name="parameterName">Name of the parameter being searched for.</param>
		/// <returns>True, if the specified parameter token is present - False otherwise.</returns>
		public static bool IsParameterTokenPresent(this IEnumerable<string> args, string parameterName)
		{
			// A token must equal the name as a whole, ignoring case. A prefix or "name=value" form
			// does not match.
			return args.Any(arg => string.Equals(arg, parameterName, StringComparison.InvariantCultureIgnoreCase));
		}
	}
}
