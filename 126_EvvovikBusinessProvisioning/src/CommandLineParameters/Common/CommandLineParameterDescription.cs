namespace Evvovik.Business.Provisioning.CommandLineParameters.Common
{
	/// <summary>
	/// Encapsulates a unique identifier and a verbose description for a specific command line parameter.
	/// </summary>
	public class CommandLineParameterDescription
	{
		/// <summary>
		/// Construct an object that encapsulates a unique identifier and a verbose description
		/// for a specific command line parameter.
		/// </summary>
		/// <param name="identifier">
		/// Unique identifier to indentify the parameter in the command line.
		/// </param>
		/// <param name="description">
		/// Verbose description of the parameter.
		/// </param>
		public CommandLineParameterDescription(string identifier, string description)
		{
			// Both values are stored as given. Null or empty is not rejected, and neither property
			// can change after construction.
			Identifier = identifier;
			Description = description;
		}

		public string Identifier { get; }
		public string Description { get; }
	}
}
