using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
	/// <summary>
	/// Tokenp processor facade which decides wish tokenprocessor, based on token type, is the right for the current situation.
	/// </summary>
	/// <seealso cref="Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors.ISlidaTokenProcessor" />
	public class SlidaTokenProcessor : ISlidaTokenProcessor
	{
		/// <summary>
		/// The atoken processor
		/// </summary>
		private readonly ATokenProcessor _aTokenProcessor;
		/// <summary>
		/// The mtoken processor
		/// </summary>
		private readonly MTokenProcessor _mTokenProcessor;
		/// <summary>
		/// The ntoken processor
		/// </summary>
		private readonly NTokenProcessor _nTokenProcessor;
		/// <summary>
		/// The stoken processor
		/// </summary>
		private readonly STokenProcessor _sTokenProcessor;
		/// <summary>
		/// The ttoken processor
		/// </summary>
		private readonly TTokenProcessor _tTokenProcessor;
		/// <summary>
		/// The utoken processor
		/// </summary>
		private readonly UTokenProcessor _uTokenProcessor;
		/// <summary>
		/// The xtoken processor
		/// </summary>
		private readonly XTokenProcessor _xTokenProcessor;
		/// <summary>
		/// The token processor map
		/// </summary>
		private readonly Dictionary<Type, Func<IEnumerable<ISlidaToken>, IEnumerable<TokenProcessResult>>> _tokenProcessorMap;

		/// <summary>
		/// Initializes a new instance of the <see cref="SlidaTokenProcessor"/> class.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="container">The container.</param>
		/// <exception cref="System.ArgumentNullException">processingContext</exception>
		public SlidaTokenProcessor(TokenProcessingContext context, IOwsContainer container)
		{
			// The context is checked before any processor is built, so no processor is created
			// from an invalid context.
			context.Assert();

			// Every processor except the N one shares this same context instance, so state one of
			// them changes on it is seen by the others.
			var processingContext = context;
			//Instantiate the different token processors to inject them into the dictionary.
			_aTokenProcessor = new ATokenProcessor(processingContext);
			_mTokenProcessor = new MTokenProcessor(processingContext);
			// The N processor takes its services from the container instead of the context, so it
			// depends on all seven being registered there.
			_nTokenProcessor = new NTokenProcessor(
				container.Resolve<ILoggerService>(),
				container.Resolve<IPatientManager>(),
				container.Resolve<ILegacyPatientDataService>(),
				container.Resolve<IUserManager>(),
				container.Resolve<INotificationManager>(),
				container.Resolve<INotificationSendingManager>(),
				container.Resolve<ILockManager>()
			);
			_sTokenProcessor = new STokenProcessor(processingContext);
			_tTokenProcessor = new TTokenProcessor(processingContext);
			_uTokenProcessor = new UTokenProcessor(processingContext);
			_xTokenProcessor = new XTokenProcessor(processingContext);
			// Keys are exact runtime types; a subclass of a mapped token type is not found here
			// and ends up as unknown. Each entry filters with OfType so the batch reaches its
			// processor as the concrete token type.
			_tokenProcessorMap = new Dictionary<Type, Func<IEnumerable<ISlidaToken>, IEnumerable<TokenProcessResult>>>
			{
				//Map the token type to the right processor.
				{ typeof(AToken), x => _aTokenProcessor.Process(x.OfType<AToken>()) },
				{ typeof(MToken), x => _mTokenProcessor.Process(x.OfType<MToken>()) },
				{ typeof(NToken), x => _nTokenProcessor.Process(x.OfType<NToken>()) },
				{ typeof(SToken), x => _sTokenProcessor.Process(x.OfType<SToken>()) },
				{ typeof(TToken), x => _tTokenProcessor.Process(x.OfType<TToken>()) },
				{ typeof(UToken), x => _uTokenProcessor.Process(x.OfType<UToken>()) },
				{ typeof(XToken), x => _xTokenProcessor.Process(x.OfType<XToken>()) },
			};
		}

		/// <summary>
		/// Processes the specified tokens.
		/// </summary>
		/// <param name="tokens">The tokens.</param>
		public IEnumerable<TokenProcessResult> Process(IEnumerable<ISlidaToken> tokens)
		{
			//Group the tokens to process in batches of the same type.
			var tokenTypeGroups = tokens.GroupBy(t => t.GetType());
			// Results are collected eagerly in a list so every group is processed before this
			// method returns, not when the caller enumerates.
			var processResults = new List<TokenProcessResult>();

			//Loop trough the batches and process them.
			foreach (var tokenTypeGroup in tokenTypeGroups)
			{
				//Decides which processor we need to handle the tokens.
				var tokenProcessor = _tokenProcessorMap.Where(x => x.Key == tokenTypeGroup.Key)
					.Select(p => p.Value).FirstOrDefault();
				//If no matching processor was found, we fake a result for the unknown tokens.
				if (tokenProcessor == null)
				{
					// Unknown tokens do not stop the batch; each one gets a failed result carrying
					// its text, and the other groups still run.
					var unknownResults = tokenTypeGroup.Select(t => new TokenProcessResult { Token = t, Success = false, Message = $"Unknown token {t}" });
					processResults.AddRange(unknownResults);
					continue;
				}

				//Process the tokens.
				var results = tokenProcessor(tokenTypeGroup.ToList());
				processResults.AddRange(results);
			}

			//Return the process results.
			return processResults;
		}
	}
}
