/*
 * Carries the state behind background loading and filtering of media summaries. Each loader's
 * LoadSummarySet starts the shared progress sequence if it is not already running, checks that the
 * registered patient still has the Guid captured in its scope, and then asks the summary gateway
 * for a set. EndProgress closes that progress afterwards. PatientSummaryScope merges a loaded set
 * into the owning catalog or logs a faulted load. The remaining classes give predicates for
 * picking summaries to remove or to add.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.MediaManagement.MediaBase;
using Evvovik.MediaManagement.Resources.Properties;

namespace Evvovik.Business.MediaManagement
{
    public abstract partial class MediaCatalogModelBase : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Loads summaries for the Guid list held in its scope rather than for the whole patient.
        /// </summary>
        private sealed class GuidSummarySetLoader
        {
            public IProgressSequence summaryInternalProgress;

            public MediaCatalogModelBase.n scope;

            internal IMediaSummarySet LoadSummarySet()
            {
                // Start is published only when the sequence is not running, so several loads can
                // share one progress sequence without a repeated start.
                if (summaryInternalProgress.State != ProgressSequenceState.Running)
                {
                    summaryInternalProgress.PublishStart(Resources.InternalMediaLoadProgressMessage);
                }

                IPatientModel patient = (IPatientModel)scope.cg._patientRegistrationManager.RegisteredPatient;
                // If the registered patient changed after the load was scheduled, this throws, so
                // the task faults instead of returning another patient's media.
                if (patient == null || !object.Equals(scope.patientGuid, ((IIdentifyable)patient).Guid))
                {
                    throw new InvalidOperationException(scope.patientGuid.ToString() + " differs from " + ((IIdentifyable)patient).Guid.ToString());
                }

                return scope.cg._mediaSummaryGateway.GetSummarySet(scope.guids);
            }

            /// <summary>
            /// Takes the finished Task so it can act as a continuation; the task itself is not
            /// read.
            /// </summary>
            internal void EndProgress(Task t)
            {
                summaryInternalProgress.PublishEnd();
            }
        }

        private sealed class PatientSummaryScope
        {
            public MediaCatalogModelBase owner;

            public Guid patientGuid;

            /// <summary>
            /// Reading t.Result rethrows the task's exception wrapped in an AggregateException, so
            /// this suits only a load that completed successfully.
            /// </summary>
            internal void AddLoadedMediaGuids(Task<IMediaSummarySet> t)
            {
                owner.AddMediaGuids(t.Result, patientGuid);
            }

            /// <summary>
            /// Logs only when the task carries an exception; successful or cancelled tasks write
            /// nothing.
            /// </summary>
            internal void LogFailure(Task t)
            {
                if (t.Exception != null)
                {
                    ((ILogger)owner._logger).ErrorFormat("Could not update mediasummary set. Exception: {0} Stacktrace: {1}", t.Exception.Message, t.Exception.StackTrace);
                }
            }
        }

        private sealed class PatientSummarySetLoader
        {
            public IProgressSequence summaryInternalProgress;

            public MediaCatalogModelBase.PatientSummaryScope scope;

            internal IMediaSummarySet LoadSummarySet()
            {
                if (summaryInternalProgress.State != ProgressSequenceState.Running)
                {
                    summaryInternalProgress.PublishStart(Resources.InternalMediaLoadProgressMessage);
                }

                IPatientModel patient = scope.owner._patientRegistrationManager.RegisteredPatient;
                if (patient == null || !object.Equals(scope.patientGuid, ((IIdentifyable)patient).Guid))
                {
                    throw new InvalidOperationException(scope.patientGuid.ToString() + " differs from " + ((IIdentifyable)patient).Guid.ToString());
                }

                // Fetches every summary of the patient, then keeps only those that
                // OnlyStateComplete lets through.
                return scope.owner._mediaSummaryGateway.GetSummarySet(patient).OnlyStateComplete();
            }

            internal void EndProgress(Task t)
            {
                summaryInternalProgress.PublishEnd();
            }
        }

        private sealed class MediaSummaryRemovalFilter
        {
            public List<Guid> allGuids;

            public List<IMediaSummary> toRemove;

            /// <summary>
            /// List.Contains is a linear scan, so checking n summaries against m Guids costs about
            /// n times m comparisons.
            /// </summary>
            internal bool IsKnownGuid(IMediaSummary ms)
            {
                return allGuids.Contains(ms.Guid);
            }

            /// <summary>
            /// Membership uses the summaries' own Equals, not their Guid or Id.
            /// </summary>
            internal bool IsToRemove(IMediaSummary it)
            {
                return toRemove.Contains(it);
            }
        }

        [Serializable]
        private sealed class MediaSummaryLambdas
        {
            public static readonly MediaCatalogModelBase.MediaSummaryLambdas Instance = new MediaCatalogModelBase.MediaSummaryLambdas();

            public static Func<IMediaSummary, Guid> GuidSelector;

            internal Guid SelectGuid(IMediaSummary it)
            {
                return it.Guid;
            }
        }

        private sealed class NewMediaSummaryFilter
        {
            public List<IMediaSummary> currentList;

            internal bool IsNotInCurrentList(IMediaSummary summary)
            {
                // All returns true on an empty currentList, so every summary then counts as new;
                // with current Ids {1,2}, a summary with Id 3 passes and one with Id 2 fails.
                MediaCatalogModelBase.MediaSummaryIdComparer comparer = new MediaCatalogModelBase.MediaSummaryIdComparer();
                comparer.summary = summary;
                return currentList.All(comparer.HasDifferentId);
            }
        }

        private sealed class MediaSummaryIdComparer
        {
            public IMediaSummary summary;

            internal bool HasDifferentId(IMediaSummary other)
            {
                // Only Id decides; two distinct summary objects with equal Id count as the same.
                return !(other.Id == summary.Id);
            }
        }
    }
}
