/*
 * Erases old media on a schedule. A scheduler started in the constructor calls RunTask on a
 * three-minute timespan. Each run reloads the emigration settings into fields and stops unless the
 * configured interval has passed since the stored last-run time. It then records the new last-run
 * time and walks every patient. For each patient it selects media summaries by logical-name
 * pattern, by a start-date cutoff and by minimum age, and deletes them through QrEraserMarker
 * until the per-run count passes the maximum. A patient left with no media is then removed as
 * well. A lock serializes runs, because the settings fields and the counter are shared state that
 * each run rewrites.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Emigration;
using System.Globalization;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.QrEraseMarker
{
	internal sealed class QrDataEraserTask
	{
		private readonly IntervalScheduler _intervalScheduler;
		private readonly ILogger _logger;
		private readonly IPatientManager _patientManager;
		private readonly IMediaSummaryGateway _mediaSummaryGateway;
		private readonly IOwsCategorizedConfiguration _configuration;
		private readonly IMediaManager _mediaManager;
		private readonly QrEraserMarker _eraserMarker;
		/// <summary>
		/// Guards RunTask so overlapping scheduler calls cannot interleave their use of the
		/// settings fields and the per-run counter.
		/// </summary>
		private readonly object _lock = new object();

		private EmigrationConfiguration _emigrationConfiguration;
		private int _forgetKeepDays;
		private DateTime _forgetStartDateTime;
		/// <summary>
		/// Starts at 1000; a run that finds the key empty keeps whatever value an earlier run
		/// stored, since the field is never reset.
		/// </summary>
		private int _forgetMaxServer = 1000;
		/// <summary>
		/// Interval in minutes between real runs; 1500 minutes is one day and one hour.
		/// </summary>
		private int _forgetTestIntervalServer = 1500;
		/// <summary>
		/// Rebuilt on every run from the ForgetableType flags.
		/// </summary>
		private List<SearchStrategy> _forgetTypeList = new List<SearchStrategy>();
		/// <summary>
		/// Counts deleted guids, not datasets, summed over all patients of one run.
		/// </summary>
		private int _deletedDataCountDuringRun;

		public QrDataEraserTask(ILoggerService loggerService, IPatientManager patientManager, IMediaSummaryGateway mediaSummaryGateway, IOwsCategorizedConfiguration configuration, IMediaManager mediaManager, QrEraserMarker eraserMarker)
		{
			_logger = loggerService.GetLogger(GetType());

			_patientManager = patientManager;
			_mediaSummaryGateway = mediaSummaryGateway;
			_configuration = configuration;
			_mediaManager = mediaManager;
			// RunTask is the callback, so constructing this task is what sets scheduled erasure in
			// motion.
			_intervalScheduler = new IntervalScheduler(TimeBoundary.NotSet, RunTask);
			_intervalScheduler.Start(TimeSpan.FromMinutes(3));
			_eraserMarker = eraserMarker;
		}

		/// <summary>
		/// Loads the emigration settings into fields and returns false when erasure must not run:
		/// no stored configuration, unreadable or non-positive keep days, bad start date, non-positive max
		/// count, or no selected media types.
		/// </summary>
		private bool GetEmigrationConfiguration()
		{
			Stream emigrationConfigurationStream = _configuration.TryLoadGlobalConfigurationFor("EmigrationConfiguration");
			if (emigrationConfigurationStream == null)
			{
				return false;
			}
			// The stream only probes whether a stored configuration exists; it is disposed before
			// the typed load reads the configuration again.
			emigrationConfigurationStream.Dispose();
			_logger.Debug("GetEmigrationConfiguration()");
			_emigrationConfiguration = _configuration.LoadGlobalConfigurationFor<EmigrationConfiguration>();

			// A mandatory key whose lookup throws comes back as an empty string, which fails
			// TryParse and ends the run.
			if (!Int32.TryParse(GetEmigrationConfigurationKey("ForgetKeepDays"), out _forgetKeepDays))
			{
				_logger.Debug("Can not read keepDays");
				return false;
			}
			if (_forgetKeepDays <= 0)
			{
				_logger.Debug("Emigration configuration is off (keepDays <= 0)");
				return false;
			}
			// The exact format is a two-digit day, a two-digit month and a four-digit year
			// separated by dots, giving midnight of that day; any other shape ends the run.
			if (!DateTime.TryParseExact(GetEmigrationConfigurationKey("ForgetStart"), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _forgetStartDateTime))
			{
				_logger.Debug("ForgetStart missing or wrong format");
				return false;
			}
			// Optional key: when it is absent the lookup is skipped, returning an empty string,
			// and the current value stays.
			string forgetMaxServerString = GetEmigrationConfigurationKey("ForgetMaxServer", false);
			if (forgetMaxServerString.IsNotNullOrEmpty())
			{
				if (Int32.TryParse(forgetMaxServerString, out _forgetMaxServer))
				{
					if (_forgetMaxServer <= 0)
					{
						_logger.Debug("Emigration configuration is off (forgetMaxSever <= 0)");
						return false;
					}
				}
			}	
			string forgetTestIntervalServerString = GetEmigrationConfigurationKey("ForgetTestIntervalServer", false);
			if (forgetTestIntervalServerString.IsNotNullOrEmpty())
			{
				Int32.TryParse(forgetTestIntervalServerString, out _forgetTestIntervalServer);
			}

			// Cleared first, so a flag that has been switched off drops its type from this run.
			_forgetTypeList.Clear();
			// Only the exact value "1" adds a type; any other value, or a failed lookup logged as
			// a warning, leaves it out.
			if (GetEmigrationConfigurationKey("ForgetableTypeXC") == "1")
			{
				_forgetTypeList.Add(new SearchStrategy
				{
					searchString = "XRay2D.Extraoral.Ceph", 
					searchKind = SearchStrategy.SearchKind.StartsWith
				});
			}
			if (GetEmigrationConfigurationKey("ForgetableTypeXI") == "1")
			{
				_forgetTypeList.Add(new SearchStrategy
				{
					searchString = "XRay2D.Intraoral",
					searchKind = SearchStrategy.SearchKind.StartsWith
				});
			}
			if (GetEmigrationConfigurationKey("ForgetableTypeXP") == "1")
			{
				_forgetTypeList.Add(new SearchStrategy
				{
					searchString = "XRay2D.Extraoral.Panorama",
					searchKind = SearchStrategy.SearchKind.StartsWith
				});
			}
			if (GetEmigrationConfigurationKey("ForgetableTypeXS") == "1")
			{
				_forgetTypeList.Add(new SearchStrategy
				{
					searchString = "XRay2D.Extraoral.Transversal",
					searchKind = SearchStrategy.SearchKind.StartsWith
				});
			}
			if (GetEmigrationConfigurationKey("ForgetableTypeVI") == "1")
			{
				_forgetTypeList.Add(new SearchStrategy
				{
					searchString = "Image2D.Intraoral",
					searchKind = SearchStrategy.SearchKind.StartsWith
				});
			}
			if (GetEmigrationConfigurationKey("ForgetableTypeXV") == "1")
			{
				_forgetTypeList.Add(new SearchStrategy
				{
					searchString = "Scan",
					searchKind = SearchStrategy.SearchKind.StartsWith
				});
			}
			// Exact match: only the bare logical name "XRay2D" qualifies, not names that extend it
			// such as "XRay2D.Intraoral".
			if (GetEmigrationConfigurationKey("ForgetableTypeX?") == "1")
			{
				_forgetTypeList.Add(new SearchStrategy
				{
					searchString = "XRay2D",
					searchKind = SearchStrategy.SearchKind.Exact

				});
			}
			if (GetEmigrationConfigurationKey("ForgetableTypeV?") == "1" )
			{
				_forgetTypeList.Add(new SearchStrategy
				{
					searchString = "Image2D.ColorPhoto",
					searchKind = SearchStrategy.SearchKind.StartsWith
				});
			}
			// With no type selected nothing could match, so the run is skipped.
			if (_forgetTypeList.Count == 0)
			{
				return false;
			}

			return true;
		}

		private void RunTask()
		{
			lock (_lock)
			{
				try
				{
					// Reset before the settings check, so each run counts from zero.
					_deletedDataCountDuringRun = 0;
					if (!GetEmigrationConfiguration())
					{
						return;
					}
					DateTime forgetLastRunDateTime = _emigrationConfiguration.LastRunDateTime;
					// The TimeSpan arguments are days, hours, minutes and seconds, so the setting
					// is read as minutes.
					TimeSpan forgetTestInterval = new TimeSpan(0, 0, _forgetTestIntervalServer, 0);

					// Example with the default of 1500 minutes: a last run 10 hours ago is under
					// 25 hours, so the run is skipped and the log shows 15 hours left as
					// "0.15:00:00".
					if (DateTime.Now - forgetLastRunDateTime < forgetTestInterval)
					{
						string timeToNextRun = (forgetLastRunDateTime + forgetTestInterval - DateTime.Now).ToString("d\\.hh\\:mm\\:ss");

						_logger.Debug($"ForgetTestInterval not elapsed. Next run will be in {timeToNextRun} days");
						return;
					}
					_logger.Info("*** Start Invoking QrDataEraserTask to mark erasable objects");

					// The time is stored before any patient is processed, so a run that throws
					// partway still counts, and the next attempt waits the full interval.
					_emigrationConfiguration.LastRunDateTime = DateTime.Now;
					_configuration.StoreGlobalConfigurationFor(_emigrationConfiguration);

					// Materialized into a list so the count can be logged before iterating.
					List<IPatientModel> patients = _patientManager.GetAllPatientModels(0, 0, true).ToList();
					_logger.Debug($"Parsing {patients.Count} Patients");

					foreach (IPatientModel patient in patients)
					{
						EraseDatasetsOfInterestFromPatient(patient);
					}
					_logger.Info("*** End QrDataEraserTask");
				}
				catch (Exception e)
				{
					// Any exception ends this run only; it is logged at Info level, and later
					// scheduler calls still come through.
					_logger.Info($"QrDataEraserTask Exception: {e}");
				}
			}
		}

		private void EraseDatasetsOfInterestFromPatient(IPatientModel patient)
		{
			// Summaries that pass the type, start-date and age filters.
			List<ErasureDataset> datasetsOfInterest = GetErasureDatasetsOfInterest(patient.Guid).ToList();
			if (datasetsOfInterest.Any())
			{
				_logger.Info($"Forget datasets from patient with GUID {patient.Guid}");
			}

			var hasDeletedMediaFromPatient = false;
			foreach (ErasureDataset erasureDataset in datasetsOfInterest)
			{
				// The check is strict and runs before each item, so the total can exceed the
				// maximum. With a maximum of 1000 and a count of 1000, one more deletion proceeds,
				// and that single deletion may add several guids. Later patients still have their
				// summaries fetched but break at once.
				if (_deletedDataCountDuringRun > _forgetMaxServer)
				{
					break;
				}
				try
				{
					// The model is reloaded by guid because its deleted state may have changed,
					// for example through an earlier viewset-scan deletion in this loop or an
					// earlier run.
					IMediaBaseModel mediaBaseModelToMarkForErase = _mediaManager.GetMediaModel<IMediaBaseModel>(erasureDataset.MediaSummary.Guid);
					if (!mediaBaseModelToMarkForErase.IsDeleted)
					{
						// Returns the viewset scan guids, if any, followed by the guids deleted
						// from the media tree; each guid counts toward the run limit.
						IList<Guid> deletedGuids = _eraserMarker.DeleteMedia(mediaBaseModelToMarkForErase);
						if (deletedGuids.Count > 0)
						{
							hasDeletedMediaFromPatient = true;
							_deletedDataCountDuringRun += deletedGuids.Count;

							string deletedGuidsString = string.Join(", ", deletedGuids.Select(guid => guid.ToString()));
							_logger.Info($"QrDataEraserTask Media Delete Result. Deleted Media by Guids: {deletedGuidsString}");
						}
					}
				}
				catch (Exception e)
				{
					// A failure is logged and skipped, so the remaining items of this patient are
					// still tried.
					_logger.Warn($"QrDataEraserTask cannot forget media summery with guid {erasureDataset.MediaSummary.Guid} - {e.Message}", e);
				}
			}

			try
			{
				// The patient is only considered when this run deleted something from them;
				// ConditionallyDeletePatient removes the patient only when their media count is
				// zero.
				if (hasDeletedMediaFromPatient && _eraserMarker.ConditionallyDeletePatient(patient))
				{
					_logger.Info($"QrDataEraserTask Media Delete Result. Deleted patient with no remaining media. Patient Guid: {patient.Guid}");
				}
			}
			catch (Exception e)
			{
				_logger.Warn($"QrDataEraserTask cannot delete patient that has no media left. Patient Guid: {patient.Guid} - {e.Message}", e);
			}
		}

		private IEnumerable<ErasureDataset> GetErasureDatasetsOfInterest(Guid patientGuid)
		{
			IReadOnlyCollection<IMediaSummary> datasets = _mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid, true).Summaries;
			var datasetsOfInterest = new List<ErasureDataset>();

			foreach (IMediaSummary dataset in datasets)
			{
				// All three checks must pass; the type check runs first.
				if (CheckMediaSummaryForLogicalName(dataset)
				    && CheckMediaSummaryForAge(dataset)
				    && CheckMediaSummaryForRecentImport(dataset))
				{
					datasetsOfInterest.Add(new ErasureDataset(patientGuid, dataset));
				}
			}
			return datasetsOfInterest;
		}

		private bool CheckMediaSummaryForLogicalName(IMediaSummary mediaSummary)
		{
			// A summary qualifies when any configured strategy matches its logical name.
			return _forgetTypeList.Any(element => element.Match(mediaSummary.MediaDescriptor.LogicalName));
		}

		private bool CheckMediaSummaryForAge(IMediaSummary mediaSummary)
		{
			// Inserted items must be strictly later than the start date plus one day. Example: a
			// start at midnight of day D gives a cutoff of midnight D+1, so items inserted during
			// D, or exactly at the cutoff, are kept.
			if (mediaSummary.InsertionTimeStamp <= _forgetStartDateTime + new TimeSpan(1, 0, 0, 0))
			{
				return false;
			}
			return true;
		}

		private bool CheckMediaSummaryForRecentImport(IMediaSummary mediaSummary)
		{
			TimeSpan validityTime = new TimeSpan(_forgetKeepDays, 0, 0, 0);

			// Example: with 30 keep days, an item inserted exactly 30 days ago qualifies, while
			// one inserted 29 days ago does not.
			return DateTime.Now - mediaSummary.InsertionTimeStamp >= validityTime;
		}

		private string GetEmigrationConfigurationKey(string key, bool mandatory = true)
		{
			string result = String.Empty;

			try
			{
				// Mandatory keys are indexed directly, so a missing one throws and gets a warning;
				// optional keys are checked first and return empty silently.
				if (mandatory || _emigrationConfiguration.SiFileDbIni_EmigrationSection.ContainsKey(key))
				{
					result = _emigrationConfiguration.SiFileDbIni_EmigrationSection[key];
				}
			}
			catch
			{
				// Any exception from the lookup is swallowed here and leaves the result as an
				// empty string.
				_logger.Warn($"EmigrationConfig: can not get value from key [{key}]");
			}
			return result;
		}
	}
}
