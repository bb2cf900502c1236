/*
 * Runs a per-token processing step over a sequence and returns one result per token. A failure on
 * one token becomes a failed result carrying the exception message, and the remaining tokens are
 * still processed.
 */
using System;
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public abstract class TokenProcessorBase<T> : ISlidaTokenProcessor<T> where T : ISlidaToken
    {
        public IEnumerable<TokenProcessResult> Process(IEnumerable<T> tokens)
        {
            var retVal = new List<TokenProcessResult>();
            foreach (var token in tokens)
                try
                {
                    Process(token);
                    retVal.Add(new TokenProcessResult {Success = true, Token = token});
                }
                catch (Exception ex)
                {
                    // Any exception type is caught here.
                    retVal.Add(new TokenProcessResult {Success = false, Token = token, Message = ex.Message});
                }
            return retVal;
        }

        protected abstract void Process(T token);
    }
}
