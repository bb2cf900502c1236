using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Tokens;
using System;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
	/// <summary>
	/// Handles the processing of TTokens.
	/// </summary>
	public class TTokenProcessor : TokenProcessorBase<TToken>
	{
		/// <summary>
		/// Context with the live defiition of the ongoing token processing.
		/// </summary>
		private TokenProcessingContext _context;

		/// <summary>
		/// Initializes a new instance of the <see cref="TTokenProcessor"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public TTokenProcessor(TokenProcessingContext context)
		{
			// The context is checked here although Process never reads it; a null or invalid
			// context still fails at construction.
			context.Assert();
			_context = context;
		}

		/// <summary>
		/// Processes the specified token 
		/// </summary>
		/// <param name="token">The token.</param>
		/// <exception cref="System.ArgumentNullException">token</exception>
		protected override void Process(TToken token)
		{
			// Besides rejecting null, this processor does nothing with the token, so any other
			// token counts as handled.
			if(token == null)
			{
                throw new ArgumentNullException(nameof(token));
            }
		}
	}
}
