/*
 * Represents input that could not be parsed as a known token, holding its raw bytes and an error
 * message, both writable only inside this class.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
	public partial class UnknownToken : SlidaTokenBase, IUnknownToken, ISlidaToken
	{
		private byte[] content;

		private string parsingError;

		public byte[] Content
		{
			get
			{
				return content;
			}
			private set
			{
				content = value;
			}
		}

		public string ParsingError
		{
			get
			{
				return parsingError;
			}
			private set
			{
				parsingError = value;
			}
		}

		/// <summary>
		/// Each access builds a new TokenType instance.
		/// </summary>
		public static TokenType UnknownTokenType => new TokenType("Unknown");

		public override string ToString()
		{
			// A null ParsingError prints as "unknown".
			return string.Format("TokenType: '{0}'. ParsingError: '{1}'", UnknownTokenType, ParsingError ?? "unknown");
		}
	}
}
