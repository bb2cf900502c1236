/*
 * Splits a batch of mailslot token entries into order tokens (XToken) and patient tokens (AToken).
 * It hands the chosen entries one at a time to the injected ISlidaTokenProcessor and sorts the
 * rest into two caller-owned lists: entries kept for later and entries wrapped as DefectToken.
 * AnalyzeXTokens runs first and decides whether one XToken can be auto-accepted on its own; if
 * not, AnalyzeATokensWhenXTokensAreNotRelevant builds the list to process. Both analysis steps
 * change the caller's entryList in place, by removing XTokens or by reversing it. Tokens are
 * matched through patient GUIDs from the context's patient service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class AxTokenBatchProcessor
    {
        /// <summary>
        /// Runs each selected token. A missing or unsuccessful result sends the entry to the
        /// remaining list.
        /// </summary>
        private readonly ISlidaTokenProcessor _slidaTokenProcessor;
        /// <summary>
        /// Supplies the logger and the patient service used for lookups, GUID matching and the
        /// current-patient check.
        /// </summary>
        private readonly TokenProcessingContext _processingContext;

        public AxTokenBatchProcessor(TokenProcessingContext processingContext, ISlidaTokenProcessor slidaTokenProcessor)
        {
            _processingContext = processingContext ?? throw new ArgumentNullException(nameof(processingContext));
            _slidaTokenProcessor = slidaTokenProcessor ?? throw new ArgumentNullException(nameof(slidaTokenProcessor));
        }

        /// <summary>
        /// remainingMailslotData and unprocessableMailslotData are filled here and never cleared.
        /// entryList may come back with its XTokens removed and its order reversed.
        /// </summary>
        public void ProcessAandXTokens(List<TokenEntry> entryList, List<TokenEntry> remainingMailslotData,
            List<TokenEntry> unprocessableMailslotData, bool acceptOrdersAfterPatientLogin, bool ordersCanBeAcceptedHere, bool singleOrderAccept)
        {
            var analyzedXTokens = AnalyzeXTokens(entryList, remainingMailslotData,
                acceptOrdersAfterPatientLogin, ordersCanBeAcceptedHere, singleOrderAccept);

            // On this path no other entry of entryList is processed, non-A/X tokens included. In
            // every other case the XTokens still in entryList go through the second path.
            if (analyzedXTokens.Count == 1 && analyzedXTokens.First().Token is XToken { IsAutoAccept: true })
            {
                // we should have exactly 1 XToken and no A-Tokens since they are skipped
                ProcessTokenEntry(analyzedXTokens[0], remainingMailslotData, unprocessableMailslotData);
                return;
            }

            // all other tokens
            var analyzedATokens = AnalyzeATokensWhenXTokensAreNotRelevant(entryList, unprocessableMailslotData);
            foreach (var tokenEntry in analyzedATokens)
            {
                ProcessTokenEntry(tokenEntry, remainingMailslotData, unprocessableMailslotData);
            }
        }

        private void ProcessTokenEntry(TokenEntry tokenEntry, List<TokenEntry> remainingMailslotData, List<TokenEntry> unprocessableMailslotData)
        {
            try
            {
                // The token is sent alone, so only the first result is checked.
                var tokenProcessResult = _slidaTokenProcessor.Process(new[] { tokenEntry.Token });
                if (!tokenProcessResult.Any() || !tokenProcessResult.First().Success)
                {
                    remainingMailslotData.Add(tokenEntry);
                }
                // This line logs even when the entry was just moved to the remaining list.
                _processingContext.Logger.LogInfo($"SLIDA IN: Token processed, token is: {tokenEntry.Token}");
            }
            catch (Exception ex)
            {
                // Any exception from the processor or the logger ends here. The entry keeps its
                // data but is wrapped as a defect with the message text.
                var defectToken = new DefectToken(tokenEntry.Token, "Exception while trying to perform token action, Message='" + ex.Message + "'");
                unprocessableMailslotData.Add(new TokenEntry(defectToken, tokenEntry.Data, false));
            }
        }

        /// <summary>
        /// The result holds the non-A tokens in their original order, followed by the accepted
        /// ATokens from newest to oldest.
        /// </summary>
        private List<TokenEntry> AnalyzeATokensWhenXTokensAreNotRelevant(List<TokenEntry> entryList, List<TokenEntry> unprocessableMailslotData)
        {
            AToken? lastATokenWithImageNo = null;
            var filteredEntryList = new List<TokenEntry>();

            // ToList forces evaluation before the loop. A non-numeric order number makes
            // long.Parse throw here, and nothing in this class catches it.
            var xTokensToSkip = GetXTokensToSkipDueToSameOrderNum(
                entryList.Select(tokenEntry => tokenEntry.Token).OfType<XToken>()).ToList();

            foreach (var tokenEntry in entryList)
            {
                if (tokenEntry.Token is AToken)
                {
                    continue;
                }

                if (tokenEntry.Token is not XToken xToken)
                {
                    filteredEntryList.Add(tokenEntry);
                    continue;
                }

                if (!xTokensToSkip.Contains(xToken))
                {
                    filteredEntryList.Add(tokenEntry);
                }
                else
                {
                    // Only the later duplicates of an order number land here. The first occurrence
                    // stays in the filtered list.
                    unprocessableMailslotData.Add(new TokenEntry(
                        new DefectToken(tokenEntry.Token, "XToken cannot be processed due to duplicate ordernumber."),
                        tokenEntry.Data, false));                    
                }
            }

            // The caller's list is reversed in place, so the walk below starts at the most recent
            // entry.
            entryList.Reverse();
            foreach (var tokenEntry in entryList)
            {
                if (tokenEntry.Token is AToken aToken)
                {
                    var patientInfo = _processingContext.Patient.TryGetPatientModel(aToken.IdData);
                    if (patientInfo == null)
                    {
                        var defectToken = new DefectToken(tokenEntry.Token, "AToken could not be processed because patient does not exist");
                        unprocessableMailslotData.Add(new TokenEntry(defectToken, tokenEntry.Data, false));
                        continue;
                    }

                    // An AToken whose patient exists but whose change combination is rejected is
                    // also stored as a defect.
                    if (!patientInfo.ToPatientInfo().CombinationOfChangesIsAllowed(tokenEntry.Token.IdData.ToExternalPatientInfo(), false))
                    {
                        var defectToken = new DefectToken(tokenEntry.Token, "AToken could not be processed because combination of changes is not allowed");
                        unprocessableMailslotData.Add(new TokenEntry(defectToken, tokenEntry.Data, false));
                        continue;
                    }

                    // The newest AToken without an image number, seen before any imaged one, ends
                    // the search. Only that single AToken is returned.
                    if (!IsATokenWithImageNumber(aToken) && lastATokenWithImageNo == null)
                    {
                        filteredEntryList.Add(tokenEntry);
                        return filteredEntryList;
                    }

                    // With no earlier imaged AToken, the correspondence check returns true, so the
                    // first imaged AToken always starts the chain.
                    if (IsATokenWithImageNumber(aToken) && TokensAreCorresponding(aToken, lastATokenWithImageNo))
                    {
                        filteredEntryList.Add(tokenEntry);
                        lastATokenWithImageNo = aToken;
                    }

                    // An AToken without an image number that comes after the chain has started
                    // matches none of these branches and is skipped without a defect.
                    if (IsATokenWithImageNumber(aToken) && !TokensAreCorresponding(aToken, lastATokenWithImageNo))
                    {
                        return filteredEntryList;
                    }
                }
            }

            return filteredEntryList;
        }

        /// <summary>
        /// Keeps the first XToken of each order number by position and returns the later ones. For
        /// example, orders "7", "9", "007" parse to 7, 9, 7, so the token at index 2 is returned.
        /// </summary>
        private static IEnumerable<XToken> GetXTokensToSkipDueToSameOrderNum(IEnumerable<XToken> xTokens)
        {
            return xTokens.Select((xToken, index) => (index, order: long.Parse(xToken.OrderNumber), xToken))
                .GroupBy(tokenOrderPair => tokenOrderPair.order)
                .SelectMany(grouping => grouping.OrderBy(tokenWithOrder => tokenWithOrder.index).Skip(1).Select(xToken => xToken.xToken));
        }

        /// <summary>
        /// Returns an empty list when no XToken remains, and sets IsAutoAccept on every XToken it
        /// returns.
        /// </summary>
        private List<TokenEntry> AnalyzeXTokens(List<TokenEntry> entryList,
            List<TokenEntry> remainingMailSlotData  ,
            bool acceptOrdersAfterPatientLogin, 
            bool ordersCanBeAcceptedHere,
            bool singleOrderAccept)
        {
            // Removing XTokens while walking backwards keeps unvisited indices valid. They are
            // added to the remaining list in reverse order.
            if (!ordersCanBeAcceptedHere)
            {
                //Verschieben der X-Tokens in die MailSlot Datei
                for (int i = entryList.Count - 1; i >= 0; i--)
                {
                    if (entryList[i].Token is XToken)
                    {
                        remainingMailSlotData.Add(entryList[i]);
                        entryList.RemoveAt(i);
                    }
                }
            }

            var processableTokenEntries = new List<TokenEntry>();
            
            var xTokenEntriesWithoutAccept = entryList.Where(tokenEntry=>tokenEntry.Token is XToken).ToList();

            switch (xTokenEntriesWithoutAccept.Count)
            {
                case 0:
                    return processableTokenEntries;
                // With several orders none is auto-accepted. The caller then processes them
                // through the A-token path.
                case > 1:
                    xTokenEntriesWithoutAccept.ForEach(tokenEntry => ((XToken)tokenEntry.Token).IsAutoAccept = false);
                    processableTokenEntries.AddRange(xTokenEntriesWithoutAccept);
                    return processableTokenEntries;
            }

            TokenEntry aTokenEntry = null;
            // Looks for an AToken followed later by the single XToken for the same patient. Only
            // the most recent AToken seen so far is compared.
            foreach (var tokenEntry in entryList)
            {
                if (tokenEntry.Token is AToken)
                {
                    aTokenEntry = tokenEntry;
                }

                if (tokenEntry.Token is XToken && aTokenEntry != null && TokensAreCorresponding((XToken)tokenEntry.Token, (AToken)aTokenEntry.Token))
                {
                    ((XToken)tokenEntry.Token).IsAutoAccept = singleOrderAccept;
                    processableTokenEntries.Add(tokenEntry);
                    return processableTokenEntries;
                }
            }
                
            TokenEntry xTokenEntry = null;
            // The reverse pattern: the XToken comes first and a matching AToken for the same
            // patient follows.
            if (acceptOrdersAfterPatientLogin)
            {
                foreach (var tokenEntry in entryList)
                {
                    if (tokenEntry.Token is XToken)
                    {
                        xTokenEntry = tokenEntry;
                    }
                    if (tokenEntry.Token is AToken && xTokenEntry != null && TokensAreCorresponding((XToken)xTokenEntry.Token, (AToken)tokenEntry.Token))
                    {
                        ((XToken)xTokenEntry.Token).IsAutoAccept = singleOrderAccept;
                        processableTokenEntries.Add(xTokenEntry);
                        return processableTokenEntries;
                    }
                }
            }

            // Wenn keine überpsrüfung vorhanden ist ob Token zusammenpassen
            xTokenEntry = xTokenEntriesWithoutAccept.First();
            ((XToken)xTokenEntry.Token).IsAutoAccept = IsCurrentPatient(xTokenEntry);
            processableTokenEntries.Add(xTokenEntry);
            return processableTokenEntries;
        }

        private bool IsATokenWithImageNumber(AToken aToken)
        {
            // Null, empty, non-numeric and zero or negative values all count as no image number.
            // For example, "12" counts as an image number and "0" does not.
            return int.TryParse(aToken.ImageNumber, out var imageNo) && imageNo > 0;
        }

        /// <summary>
        /// A null previous token counts as matching. A failed GUID lookup counts as not matching.
        /// </summary>
        private bool TokensAreCorresponding(AToken aToken, AToken? lastATokenWithImageNo)
        {
            if (lastATokenWithImageNo == null)
            {
                return true;
            }

            bool tokensAreCorresponding;
            try
            {
                var currentGuid = _processingContext.Patient.GetPatientGuid(aToken.IdData);
                var compareGuid = _processingContext.Patient.GetPatientGuid(lastATokenWithImageNo.IdData);
                tokensAreCorresponding = currentGuid == compareGuid;
            }
            catch (Exception)
            {
                tokensAreCorresponding = false;
            }

            return tokensAreCorresponding;
        }

        /// <summary>
        /// Same GUID comparison, but with no null shortcut. A lookup exception gives false.
        /// </summary>
        private bool TokensAreCorresponding(XToken xToken, AToken aToken)
        {
            try
            {
                var xTokenGuid = _processingContext.Patient.GetPatientGuid(xToken.IdData);
                var aTokenGuid = _processingContext.Patient.GetPatientGuid(aToken.IdData);
                return xTokenGuid == aTokenGuid;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The entry must hold an XToken, or the cast throws.
        /// </summary>
        private bool IsCurrentPatient(TokenEntry xTokenEntry)
        {
            var xToken = (XToken)xTokenEntry.Token;
            return _processingContext.Patient.IsCurrentPatientForAx(xToken.IdData);
        }
    }
}
