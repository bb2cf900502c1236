/*
 * Drains a mailbox file of binary token lines for one station and runs the tokens through
 * validation, duplicate-order filtering and processing. Process reads all lines through a
 * BinaryFileOverwriter and lets BinaryTokenParser split them. It then rewrites the file with only
 * the parser's station-irrelevant entries, and validates and migrates the remaining tokens. N and
 * U tokens are processed first in bulks of 500, then every token other than N, U, A and X, and
 * finally AxTokenBatchProcessor takes the A and X tokens and may return tokens to append to the
 * mailbox again. Unprocessable entries collected along the way are reported as warnings and
 * appended to unprocessable.log beside the mailbox in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.FileHandling;
using Evvovik.Sidexis.SlidaCore.TokenProducers;
using Evvovik.Sidexis.SlidaCore.TokenValidation;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class SlidaBinaryFileProtocolProcessor
    {
        /// <summary>
        /// Directory of the mailbox file; when it is blank, unprocessable entries are only reported
        /// as warnings and not written to unprocessable.log.
        /// </summary>
        private readonly string _directoryName;
        private readonly ISlidaTokenProcessor _slidaTokenProcessor;
        private readonly TokenProcessingContext _tokenProcessingContext;
        private readonly string _stationName;
        /// <summary>
        /// Handed to every overwriter and appender as the number of attempts to open a file.
        /// </summary>
        private readonly int _fileOpenMaxTries;

        public SlidaBinaryFileProtocolProcessor(TokenProcessingContext tokenProcessingContext, string stationName, int fileOpenMaxTries, IOwsContainer container)
        {
            if (string.IsNullOrWhiteSpace(stationName))
            {
                throw new System.ArgumentException("stationName");
            }

            tokenProcessingContext.Assert();
            // The three message lists are created once and cleared at the start of each Process,
            // so they describe only the latest run.
            ProcessingErrors = new List<string>();
            ProcessingInfos = new List<string>();
            _tokenProcessingContext = tokenProcessingContext;
            _directoryName = Path.GetDirectoryName(tokenProcessingContext.Configuration.GetMailboxFileName());
            _fileOpenMaxTries = fileOpenMaxTries;
            _slidaTokenProcessor = new SlidaTokenProcessor(tokenProcessingContext, container);
            _stationName = stationName;
            ProcessingWarnings = new List<string>();
        }

        public List<string> ProcessingInfos { get; protected set; }
        public List<string> ProcessingWarnings { get; protected set; }
        public List<string> ProcessingErrors { get; protected set; }

        public void Process()
        {
            // Declared outside the try so the finally block can still report entries gathered
            // before an early return or an exception.
            var unprocessableMailslotData = new List<TokenEntry>();
            try
            {
                var fileName = _tokenProcessingContext.Configuration.GetMailboxFileName();
                List<TokenEntry> tokenWorklist;

                ProcessingWarnings.Clear();
                ProcessingErrors.Clear();
                ProcessingInfos.Clear();

                // Reading and overwriting go through one overwriter instance, in that order,
                // within this using block.
                using (var fileOverwriter = new BinaryFileOverwriter(fileName, _tokenProcessingContext.SlidaEncoding, _fileOpenMaxTries))
                {
                    List<byte[]> buffer = fileOverwriter.ReadByteLines();
                    // An empty mailbox ends the run; the finally block then finds no unprocessable
                    // entries and writes nothing.
                    if (buffer.Count == 0)
                    {
                        return;
                    }

                    var parser = new BinaryTokenParser(_tokenProcessingContext.SlidaEncoding, true, buffer, _stationName);

                    ProcessingInfos.AddRange(parser.ParsingInfos);

                    tokenWorklist = parser.Parse();
                    // From here the mailbox holds only the station-irrelevant entries, so every
                    // entry parsed for this station leaves it; failures go to unprocessable.log
                    // and requeued tokens are appended back at the end.
                    fileOverwriter.OverWriteByteLines(parser.StationIrrelevantTokenEntries.Select(x => x.Data).ToList());
                    // Replaces the empty list with the parser's list, so later discards are added
                    // to that same list.
                    unprocessableMailslotData = parser.UnprocessableTokens;
                    var expiredTokens = parser.ExpiredTokens;
                    // Expired tokens only produce warnings; they are not written to
                    // unprocessable.log.
                    ProcessingWarnings.AddRange(expiredTokens.ToList().Select(et => $"Token '{et}' is expired."));
                }

                if (tokenWorklist.Count == 0)
                {
                    return;
                }

                var validTokens = new List<TokenEntry>();
                foreach (var entry in tokenWorklist)
                {
                    // Tokens that fail validation are logged and moved to the unprocessable list;
                    // valid ones pass through SlidaTokenMigration.ModifyTokenEntry before any
                    // later step.
                    var validationResult = BinaryTokenValidator.IsValid(entry.Token);
                    if (!validationResult.IsValid)
                    {
                        _tokenProcessingContext.Logger.LogWarn($"Discarded invalid token. {validationResult.ValidationMessage}. Affected token: {entry.Token}");
                        unprocessableMailslotData.Add(entry);
                        continue;
                    }

                    validTokens.Add(SlidaTokenMigration.ModifyTokenEntry(entry));
                }
                tokenWorklist = validTokens;

                // The duplicate-order check runs before any processing, so a rejected X token
                // never reaches AxTokenBatchProcessor.
                tokenWorklist = FilterOrderSpecificTokens(tokenWorklist, unprocessableMailslotData);

                // Each pass removes the tokens it handled. For a worklist [N, A, Q, X], this pass
                // leaves [A, Q, X] and the next leaves [A, X] for the batch processor.
                tokenWorklist = ProcessSpecificTokens(tokenWorklist, unprocessableMailslotData,
                    t => t.Token is NToken || t.Token is UToken);

                tokenWorklist = ProcessSpecificTokens(tokenWorklist, unprocessableMailslotData,
                    t => !(t.Token is NToken || t.Token is UToken || t.Token is AToken || t.Token is XToken));

                // Filled by ProcessAandXTokens and appended back to the mailbox file once that
                // call returns.
                var tokensToRequeue = new List<TokenEntry>();
                var aAndXTokenBatchProcessor = new AxTokenBatchProcessor(_tokenProcessingContext, _slidaTokenProcessor);

                aAndXTokenBatchProcessor.ProcessAandXTokens(
                    tokenWorklist,
                    tokensToRequeue,
                    unprocessableMailslotData,
                    _tokenProcessingContext.Configuration.GetIsAcceptOrdersAfterPatientLogin(),
                    _tokenProcessingContext.Configuration.GetOrdersCanBeAcceptedHere(),
                    _tokenProcessingContext.Configuration.GetIsSingleOrderAccept());

                if (tokensToRequeue.Any())
                {
                    using (var fileAppender = new BinaryFileAppender(fileName, _tokenProcessingContext.SlidaEncoding, _fileOpenMaxTries))
                    {
                        fileAppender.AppendByteList(tokensToRequeue.Select(x => x.Data).ToList());
                    }
                }
            }
            finally
            {
                // Runs after success, an early return or an exception, so discarded entries are
                // reported in every case.
                if (unprocessableMailslotData.Any())
                {
                    ProcessingWarnings.AddRange(
                        unprocessableMailslotData.Select(ut => $"Token '{ut}' is unprocessable.").ToList());

                    if (!string.IsNullOrWhiteSpace(_directoryName))
                    {
                        using (var fileWriter = new BinaryFileAppender(Path.Combine(_directoryName, "unprocessable.log"),
                            _tokenProcessingContext.SlidaEncoding, _fileOpenMaxTries))
                        {
                            fileWriter.AppendByteList(unprocessableMailslotData.Select(x => x.Data).ToList());
                        }
                    }
                }
            }
        }

        private List<TokenEntry> ProcessSpecificTokens(List<TokenEntry> tokens, List<TokenEntry> unprocessableMailslotData, Func<TokenEntry, bool> tokenToProcessPredicate)
        {
            // Materialized once so the predicate runs a single time and the final Except removes
            // exactly these entries.
            var specificTokensEntries = tokens.Where(tokenToProcessPredicate).ToArray();

            var countOfBulks = CalculateNumberOfBulks(specificTokensEntries);

            for (var i = 0; i < countOfBulks; i++)
            {
                var tokensEntry = GetBulkOfTokensEntries(specificTokensEntries, i);
                // Each bulk goes to the token processor, and every failed result becomes a
                // DefectToken carrying its message.
                foreach (var defectToken in GetDefectTokens(_slidaTokenProcessor.Process(tokensEntry.Select(b => b.Token))))
                {
                    // Recovers the raw bytes by finding the first entry whose Token is == to the
                    // failed one; First throws InvalidOperationException if none matches.
                    var tokenEntry = specificTokensEntries.First(t => t.Token == defectToken.Token);

                    // The recorded entry wraps the DefectToken with the original bytes, so the log
                    // keeps the input data.
                    unprocessableMailslotData.Add(new TokenEntry(defectToken, tokenEntry.Data, false));
                }
            }

            return tokens.Except(specificTokensEntries).ToList();
        }

        private static IEnumerable<DefectToken> GetDefectTokens(IEnumerable<TokenProcessResult> tokenProcessResult)
        {
            return tokenProcessResult.Where(r => !r.Success).Select(r => new DefectToken(r.Token, r.Message));
        }

        private static IEnumerable<TokenEntry> GetBulkOfTokensEntries(IEnumerable<TokenEntry> specificTokensEntries, int bulkNumber)
        {
            // Bulk 2, for example, skips 1000 entries and yields entries 1000 to 1499.
            return specificTokensEntries.Skip(bulkNumber * 500).Take(500);
        }

        private static int CalculateNumberOfBulks(IEnumerable<TokenEntry> specificTokensEntries)
        {
            // Rounds up: 1001 entries give ceil(2.002) = 3 bulks, and 0 entries give 0, so Process
            // is never called.
            return (int)Math.Ceiling(specificTokensEntries.Count() / Convert.ToDouble(500));
        }

        /// <summary>
        /// Filters order specific tokens for duplicate check.
        /// The filtering process is based on order number.
        /// </summary>
        /// <param name="tokenWorklist">List of tokens to process</param>
        public List<TokenEntry> FilterOrderSpecificTokens(List<TokenEntry> tokenWorklist, List<TokenEntry> unprocessableMailslotData)
        {
            // Only X tokens with parseable order numbers are gathered; the loop below rejects the
            // unparseable ones.
            var orderNumbers = CollectOrderNumbersForDuplicateCheck(tokenWorklist).ToList();
            // Seeded with numbers the order store already reports, then grown with each accepted
            // number, so two X tokens with order number 42 and no existing order keep the first
            // and discard the second.
            var userNumbers = new HashSet<long>(_tokenProcessingContext.Order.GetAlreadyExistingExternalOrders(orderNumbers));
            var processableTokens = new List<TokenEntry>();

            foreach (var entry in tokenWorklist)
            {
                if (entry.Token is XToken xToken)
                {
                    if (long.TryParse(xToken.OrderNumber, out var orderNumber))
                    {
                        if (!userNumbers.Contains(orderNumber))
                        {
                            userNumbers.Add(orderNumber);
                            processableTokens.Add(entry);
                        }
                        else
                        {
                            _tokenProcessingContext.Logger.LogWarn($"Discarded token. Order with 'order number'='{xToken.OrderNumber}' already exists.");
                            unprocessableMailslotData.Add(entry);
                        }
                    }
                    else
                    {
                        _tokenProcessingContext.Logger.LogWarn($"Discarded invalid token. Value of field 'order number' is not of type UInt32. Specified value was: '{xToken.OrderNumber}'.");
                        unprocessableMailslotData.Add(entry);
                    }
                }
                else
                {
                    // Tokens other than X tokens pass through unchanged and in their original
                    // order.
                    processableTokens.Add(entry);
                }
            }

            return processableTokens;
        }

        /// <summary>
        /// Collects all order numbers of the provided tokens.
        /// Use this to find and kick out all duplicate order requests.
        /// </summary>
        /// <param name="tokenWorklist">Tokens to gather the order numbers from.</param>
        /// <returns>The order numbers of all X tokens.</returns>
        private IEnumerable<long> CollectOrderNumbersForDuplicateCheck(IEnumerable<TokenEntry> tokenWorklist)
        {
            foreach (var worklistItem in tokenWorklist)
            {
                if (worklistItem.Token is XToken xToken)
                {
                    if (long.TryParse(xToken.OrderNumber, out var result))
                    {
                        yield return result;
                    }
                }
            }
        }
    }
}
