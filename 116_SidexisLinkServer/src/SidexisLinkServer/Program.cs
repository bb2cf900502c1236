/*
 * Runs a command server that listens on a named pipe, reads the path of a JSON command file from
 * each client and writes back one JSON result string. Run loads the configuration, the license
 * checker, the inactivity timer, the file cache and the schema validator, checks once whether the
 * remote server allows this interface, then starts the first listening thread. Each listening
 * thread starts the next listener as soon as its client connects, so another client can connect
 * while this one is served. HandleCommand checks the request in a fixed order, then dispatches on
 * CmdClass to handlers that call the remote REST APIs. The inactivity timer ends the process
 * through Environment.Exit.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SidexisLinkServer.API;
using SidexisLinkServer.API_Mapping;
using SidexisLinkServer.API_Types;
using SidexisLinkServer.Configuration;
using SidexisLinkServer.Files;
using SidexisLinkSidexisClient.Api;
using SidexisLink;
using SidexisLinkServer.License;
using Helper = SidexisLinkServer.Helper;
using ConfigurationManager = SidexisLinkServer.Configuration.ConfigurationManager;
using MediaInfo = SidexisLinkServer.API_Types.MediaInfo;

namespace SidexisLinkServer
{
  public class SidexisLinkServer
  {
    private static readonly Logger Logger = new Logger("SidexisLink", 1024 * 1024);
    private const string PipeName = "SidexisLinkPipe";
    private ConfigurationManager _configuration;
    private RegNoLicenseController _authorizationController;
    private SchemaValidator _validator;
    private TerminationTimer _terminationTimer;
    private Thread _waitingServerThread;
    private SimpleFileCache _cache;
    /// <summary>
    /// Guards _authorizationController: several pipe threads share that one object, and each sets
    /// its logon properties and then checks them, so the two steps must not interleave.
    /// </summary>
    private readonly object _lock = new object();
    /// <summary>
    /// Set at startup and refreshed by every handler that calls
    /// CheckAndUpdateSidexisLinkLegacyConfiguration; HandleCommand reads it before dispatching, and
    /// while it is false every request is refused.
    /// </summary>
    private bool _isLegacyInterfaceEnabled;

    /// <summary>
    /// Called in the main thread context only
    /// </summary>
    /// <param name="optionsManager">The options manager object to read the configuration from; null: COM creates it.</param>
    public void Run(NetNGOptMan.IOptionsManager optionsManager = null)
    {
      Logger.Info("**************************************************");
      Logger.Info($"SidexisLink 'v{Assembly.GetExecutingAssembly().GetName().Version}' (Procid={Process.GetCurrentProcess().Id}) has been started on machine '{Environment.MachineName}'.");


      // The configuration must be loaded first because every later step reads values from it: the
      // provider path, the idle timeout, the cache size and the server URL.
      _configuration = new ConfigurationManager(Logger, optionsManager);
      _configuration.LoadConfiguration();

      lock (_lock)
      {
        _authorizationController = new RegNoLicenseController { RsaOProviderPath = _configuration.RsaProviderPath };
      }

      // The idle timeout is configured in whole minutes; for example, 10 gives a span of 00:10:00.
      _terminationTimer = new TerminationTimer
      {
        MaximumInactivityTimeSpan = new TimeSpan(0, _configuration.IdleTimeoutInMinutes, 0)
      };
      // The handler is attached before LaunchServerPipe starts the timer, so a timeout cannot fire
      // with no handler attached.
      _terminationTimer.OnTerminate += OnTerminationEvent;

      Filemanager.Init("SidexisLink");

      _cache = new SimpleFileCache(Logger, _configuration.MaxCacheItems);

      _validator = new SchemaValidator();
      _validator.Init();

      // Makes a blocking HTTP request during startup, and any failure counts as disabled.
      _isLegacyInterfaceEnabled = IsSidexisLinkEnabled();

      // Returns as soon as the first listener thread is started; from then on, the process ends
      // only through Stop.
      LaunchServerPipe();
    }

    /// <summary>
    /// Replaces the remote preview URI on the media entry with the local path returned by the save.
    /// </summary>
    private async Task SaveImageWorker(MediaInfo mediaInfo, System.IO.MemoryStream fileStream)
    {
      string previewUri = await Filemanager.SavePreviewImageToTempFolder(fileStream, mediaInfo.PreviewUri);
      mediaInfo.PreviewUri = previewUri;
    }

    /// <summary>
    /// Environment.Exit ends the whole process with exit code 0, including any listener threads
    /// still running.
    /// </summary>
    private void Stop()
    {
      _waitingServerThread?.Abort();
      _terminationTimer.OnTerminate -= OnTerminationEvent;
      Logger.Info($"SidexisLink (Procid={Process.GetCurrentProcess().Id}) will shutdown now.");
      Logger.Info("**************************************************");
      Environment.Exit(0);
    }

    private void OnTerminationEvent()
    {
      Logger.Info("Shutdown reason: " + _terminationTimer.TerminationReason);
      Stop();
    }

    /// <summary>
    /// Called once from Run and again by each ServerThread after a client connects, so a fresh
    /// listener thread exists for every connection.
    /// </summary>
    private void LaunchServerPipe()
    {
      _terminationTimer.Start();

      _waitingServerThread = new Thread(ServerThread);
      _waitingServerThread.Start();
    }

    private void ServerThread()
    {
      // -1 is NamedPipeServerStream.MaxAllowedServerInstances; several instances with the same
      // name are needed because a new listener is created while the current one is still serving
      // its client.
      NamedPipeServerStream pipeServer = new NamedPipeServerStream(PipeName, PipeDirection.InOut, -1);

      // Blocks this thread until a client connects.
      pipeServer.WaitForConnection();
      Logger.Info("Proxy connected.");

      try
      {
        _terminationTimer.Retrigger();

        // The next listener is started before this request is handled, so a slow command does not
        // stop other clients from connecting.
        LaunchServerPipe();

        // The exchange is one string in, the path of a JSON command file, and one string out, the
        // JSON result.
        StreamString sstream = new StreamString(pipeServer);
        string receivedJsonFileName = sstream.ReadString();
        string result = HandleCommand(receivedJsonFileName);
        sstream.WriteString(result);
      }
      catch (System.IO.IOException e)
      {
        Logger.Error("SidexisLink could not start:" + e.Message);
      }
      // The pipe is closed both after a normal reply and after an IOException.
      pipeServer.Close();
      pipeServer.Dispose();
      Logger.Info("Proxy disconnected.");
    }

    /// <summary>
    /// Every rejection returns a JSON status with an HTTP code instead of throwing. The checks run
    /// in this order: file exists, JSON parses, schema is valid, configuration is valid, auth token
    /// is valid, interface is enabled. Only then is the command dispatched. For example, an
    /// unparsable file returns 400 before the token is ever looked at.
    /// </summary>
    string HandleCommand(string jsonFilename)
    {
      string message;

      if (!System.IO.File.Exists(jsonFilename))
      {
        Logger.Error("JSON command file missing.");
        return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, "JSON command file missing.");
      }

      dynamic cmd;
      string cmdClass;
      try
      {
        // Parses into a dynamic JSON object. Malformed JSON, or a CmdClass that cannot be cast to
        // a string, lands in the catch and returns 400.
        cmd = JsonConvert.DeserializeObject(System.IO.File.ReadAllText(jsonFilename));

        cmdClass = (string)cmd.CmdClass;
        Logger.Info($"RX: {cmdClass}   JSON: \n{ApiHelpers.AnonymizerRequest(cmd)}");
      }
      catch (Exception ex)
      {
        message = "JSON command file has invalid content: " + ex.Message + ".";
        Logger.Error(message);
        return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, message);
      }

      if (!_validator.IsValidCommand(cmd, out message))
      {
        Logger.Error(message);
        return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, message);
      }

      // With an invalid configuration, the idle span shrinks to two seconds, so the process shuts
      // down shortly after replying 412 with the configuration's last error.
      if (!_configuration.IsValid)
      {
        _terminationTimer.MaximumInactivityTimeSpan = new TimeSpan(0, 0, 2);
        _terminationTimer.TerminationReason = "Invalid configuration.";
        _terminationTimer.Retrigger();
 
        return ApiHelpers.CreateStatusResult(HttpStatusCode.PreconditionFailed, _configuration.LastError);
      }

      // AuthToken is read as a string of fields separated by '|'; see IsValidAuthToken.
      if (!IsValidAuthToken(cmd.AuthToken.Value))
      {
        Logger.Error("Authorization token is invalid.");

        return ApiHelpers.CreateStatusResult(HttpStatusCode.Unauthorized, "Authorization token is invalid");
      }

      // The flag holds the result from startup or from the last refresh. A refused request also
      // shortens the idle span to two seconds, so the process exits soon afterwards.
      if (!_isLegacyInterfaceEnabled)
      {
        Logger.Info("Sidexis 4 does not support SidexisLink in current configuration. Server shutdowns now.");
        _terminationTimer.TerminationReason = "No Sidexis 4 operations allowed.";
        _terminationTimer.MaximumInactivityTimeSpan = new TimeSpan(0, 0, 2);
        _terminationTimer.Retrigger();

        return ApiHelpers.CreateStatusResult(HttpStatusCode.Forbidden, "Sidexis 4 does not support SidexisLink in current configuration.");
      }

      // Command names are matched exactly and case-sensitively; any other name returns 400.
      switch (cmdClass)
      {
        case "GetVersion":
          return OnGetVersion();
        case "GetPatientList":
          return OnGetPatientList(cmd);
        case "GetMediaInfoList":
          return OnGetMediaInfoList(cmd);
        case "Get2DImage":
          return OnGet2DImage(cmd);
        case "OpenMedia":
          return OnOpenMedia(cmd);

        default:
          message = "Unknown SidexisLink request: " + cmdClass;
          Logger.Error(message);
          return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, message);
      }
    }

    /// <summary>
    /// The token needs at least three fields separated by '|'. Field 0 is the client name and field
    /// 2 is the client code; field 1 and any further fields are ignored. For example,
    /// "ClientA|x|1234" checks name "ClientA" with code "1234". Fewer than three fields returns
    /// false without any license check.
    /// </summary>
    private bool IsValidAuthToken(string authData)
    {
      var clientParams = authData.Split('|');
      if (clientParams.Length < 3)
      {
        return false;
      }
      lock (_lock)
      {
        _authorizationController.LogonClientName = clientParams[0];
        _authorizationController.LogonClientCode = clientParams[2];
        return _authorizationController.CheckClientKey();
      }
    }

    /// <summary>
    /// Fetches the server's legacy-interface settings as XML and deserializes them. It returns true
    /// when nothing deserializes or when "SidexisLink" is not in DisabledInterfaces. It returns
    /// false on a non-200 response or on any exception, so an unreachable server counts as
    /// disabled.
    /// </summary>
    private bool IsSidexisLinkEnabled()
    {
      try
      {
        var fileApi = new FileApi(_configuration.SidexisServerUrl);
        var requestUri = _configuration.SidexisServerUrl + "/v4/settings/LegacyInterfacesConfiguration";
        // Uses .Result, which blocks the calling thread until the HTTP request completes.
        GetFileResult result = fileApi.GetFile(requestUri).Result;
        if (result.StatusCode != HttpStatusCode.OK)
        {
          Logger.Warn($"Could not check SidexisLink configuration in Sidexis 4.({result.StatusCode})");
          return false;
        }

        XmlReaderSettings xmlReaderSettings = new XmlReaderSettings { ConformanceLevel = System.Xml.ConformanceLevel.Document };

        XmlReader xmlReader = XmlReader.Create(result.Stream, xmlReaderSettings);
        XmlSerializer legacyConfigSerializer = new XmlSerializer(typeof(LegacyInterfacesConfiguration));

        LegacyInterfacesConfiguration legacyConfiguration = legacyConfigSerializer.Deserialize(xmlReader) as LegacyInterfacesConfiguration;
        result.Stream.Dispose();

        if (legacyConfiguration == null || !legacyConfiguration.DisabledInterfaces.Contains("SidexisLink"))
        {
          return true;
        }

        Logger.Info("SidexisLink operation is disabled in Sidexis 4 settings.");
        return false;
      }
      catch (Exception ex)
      {
        Logger.Error("Exception during Sidexis 4 configuration check: " + Helper.ExceptionMessages(ex));
        return false;
      }
    }

    /// <summary>
    /// Refreshes the shared flag and returns null while the interface is enabled, otherwise a
    /// ready-made 403 result; callers return that result or carry on when it is null.
    /// </summary>
    private string CheckAndUpdateSidexisLinkLegacyConfiguration()
    {
      _isLegacyInterfaceEnabled = IsSidexisLinkEnabled();
      return _isLegacyInterfaceEnabled ? null : ApiHelpers.CreateStatusResult(HttpStatusCode.Forbidden, "Sidexis 4 does not support SidexisLink in current configuration.");
    }

    private string OnGetVersion()
    {
      // The reported interface version is the fixed string "1.2".
      return CheckAndUpdateSidexisLinkLegacyConfiguration() ?? ApiHelpers.CreateResultString(new GetVersionResponse { Status = ApiHelpers.CreateStatus(HttpStatusCode.OK, "OK"), Version = "1.2" });
    }

    private string OnGetPatientList(dynamic jsonRequest)
    {
      try
      {
        //Sidexis4->LegacyInterfacesConfiguration/DisabledInterfaces/string[] values:"SidexisLink"
        string legacyInterfaceError = CheckAndUpdateSidexisLinkLegacyConfiguration();
        if (legacyInterfaceError != null)
        {
          return legacyInterfaceError;
        }

        var patientApi = new PatientServiceApiV4(_configuration.SidexisServerUrl);

        // Paging values are read as strings and passed through unchanged to the patient API.
        string pageSize = jsonRequest.PageSize;
        string pageIndex = jsonRequest.PageIndex;
        string cardId = jsonRequest.CardId;
        string firstName = jsonRequest.FirstName;
        string lastName = jsonRequest.LastName;
        string searchMode = jsonRequest.SearchMode;

        // Maps the client's search mode onto the API's: null or "strict" pass through unchanged,
        // "like" becomes "lax", and anything else, such as "fuzzy", returns 400.
        switch (searchMode)
        {
          case null:
          case "strict":
            break;
          case "like":
            searchMode = "lax";
            break;
          default:
            {
              var message = $"Invalid search mode: {searchMode}";
              Logger.Error(message);
              return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, message);
            }
        }

        // Only the name, card id, paging and search mode are forwarded; the other filters and the
        // sort order are always null.
        PatientListParams apiCall = new PatientListParams
        {
          PageSize = pageSize,
          PageIndex = pageIndex,
          FirstName = firstName,
          LastName = lastName,
          DateOfBirth = null,
          DateOfLastMedia = null,
          CardId = cardId,
          OrderBy = null,
          OrderDirection = null,
          SearchMode = searchMode
        };
        GetPatientListResponse apiResult = SidexisApiV4Mapper.MapPatientListResponse(patientApi.PatientList(apiCall).Result);
        apiResult.Status = ApiHelpers.CreateStatus(HttpStatusCode.OK, "OK");
        return ApiHelpers.CreateResultString(apiResult);
      }
      catch (SidexisLinkSidexisClient.Client.ApiException ex)
      {
        Logger.Error(string.Format("Exception during {0} handling: {1} : {2}, Request:{3}", jsonRequest.CmdClass, ex.ErrorCode, ex.ErrorContent, ApiHelpers.AnonymizerRequest(jsonRequest)));
        return ApiHelpers.CreateStatusResult(ex.ErrorCode, ex.ErrorContent.ToString());
      }
      catch (Exception ex)
      {
        Logger.Error(string.Format("Exception during {0} handling: {1}, Request:{2}", jsonRequest.CmdClass, ex.Message, ApiHelpers.AnonymizerRequest(jsonRequest)));
        return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, ex.Message);
      }
    }

    private string OnGetMediaInfoList(dynamic jsonRequest)
    {
      try
      {
        int pageSize = jsonRequest.PageSize;
        int pageIndex = jsonRequest.PageIndex;
        // A supplied PatientId takes precedence; the card id is looked up only when no PatientId
        // is given.
        Guid patientId = jsonRequest.PatientId != null ? (Guid)jsonRequest.PatientId : Guid.Empty;
        string patientCardId = jsonRequest.PatientCardId;
        string anatomicRegions = jsonRequest.AnatomicRegions;
        DateTime createDateTime = DateTime.MinValue;
        // The defaults apply when the request omits a field: every preview mode, previews
        // included, and DateTime.MinValue as the creation date.
        string previewMode = "IncludeAll";
        bool includePreviews = true;

        if (jsonRequest.IncludePreviews != null)
        {
          includePreviews = jsonRequest.IncludePreviews;
        }

        if (jsonRequest.PreviewMode != null)
        {
          previewMode = jsonRequest.PreviewMode;
        }

        if (jsonRequest.CreationDate != null)
        {
          createDateTime = jsonRequest.CreationDate;
        }

        if (patientId == Guid.Empty && string.IsNullOrEmpty(patientCardId))
        {
          Logger.Error("Either PatientCardId or PatientId must be specified.");
          return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, "Either PatientCardId or PatientId must be specified.");
        }

        if (patientId == Guid.Empty)
        {
          patientId = GetPatientIdFromCardId(patientCardId);
          if (patientId == Guid.Empty)
          {
            Logger.Error("No patient is matching the given card Id");
            // When a card id matches no patient, the reply is 204, not an error code in the 4xx
            // range.
            return ApiHelpers.CreateStatusResult(HttpStatusCode.NoContent, "No patient is matching the given card Id");
          }
        }

        var mediaApi = new MediaServiceApiV4(_configuration.SidexisServerUrl);
        // The media list is sorted newest first before mapping, so the mapper's filtering and
        // paging see it in that order.
        var mediaList = (mediaApi.MediaList(patientId).Result).OrderByDescending(mediaItem => mediaItem.CreationTimeStamp).ToList();

        var filterDefinition = new FilterDefinition { CreationDateTime = createDateTime, AnatomicRegions = anatomicRegions, PageIndex = pageIndex, PageSize = pageSize, PreviewMode = previewMode, IncludePreviewImages = includePreviews };
        GetMediaInfoListResponse apiResult = SidexisApiV4Mapper.MapMediaListResponse(mediaList, filterDefinition);

        // Runs before LoadPreviewImages: in "FilterPreviews" mode it blanks the PreviewUri of
        // viewset members, and LoadPreviewImages skips entries with an empty PreviewUri, so those
        // previews are never downloaded.
        ApplyViewsetData(apiResult.MediaInfos, filterDefinition);

        apiResult.Status = ApiHelpers.CreateStatus(HttpStatusCode.OK, "OK");
        if (includePreviews)
        {
          // A failure while loading previews turns the status into 500, but the media list is
          // still returned.
          apiResult.Status = LoadPreviewImages(apiResult);
        }
        else
        {
          apiResult.Status = ApiHelpers.CreateStatus(HttpStatusCode.OK, "OK");
        }

        return ApiHelpers.CreateResultString(apiResult);
      }
      catch (SidexisLinkSidexisClient.Client.ApiException ex)
      {
        Logger.Error(string.Format("Exception during {0} handling: {1} : {2}, Request:{3}", jsonRequest.CmdClass, ex.ErrorCode, ex.ErrorContent, ApiHelpers.AnonymizerRequest(jsonRequest)));
        return ApiHelpers.CreateStatusResult(ex.ErrorCode, ex.ErrorContent.ToString());
      }
      catch (Exception ex)
      {
        Logger.Error(string.Format("Exception during {0} handling: {1}, Request:{2}", jsonRequest.CmdClass, ex.Message, ApiHelpers.AnonymizerRequest(jsonRequest)));
        return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, ex.Message);
      }
    }

    /// <summary>
    /// For each media entry whose descriptor name starts with the intraoral viewset prefix, it asks
    /// the server for the viewset's image ids. Each id is matched to the first media entry whose Id
    /// starts with it; that entry gets ViewsetOverview set to the viewset's Id, and its Id is added
    /// to the viewset's members. Only entries present in this list, after filtering and paging, can
    /// be linked.
    /// </summary>
    private void ApplyViewsetData(List<MediaInfo> MediaInfos, FilterDefinition filter)
    {
      IEnumerable<MediaInfo> viewSets = MediaInfos.Where(info => info.Descriptor.LogicalName.StartsWith("Viewset.XRay2D.Intraoral"));
      var mediaApi = new MediaServiceApiV4(_configuration.SidexisServerUrl);
      foreach (var set in viewSets)
      {
        List<string> viewsetImageIds = ApiHelpers.AssociatedImagesInViewset(mediaApi.GetViewsetInfo(ApiHelpers.ConvertFromHashedId(set.Id)).Result);
        List<string> viewsetElements = new List<string>();

        foreach (var image in viewsetImageIds)
        {
          MediaInfo m = MediaInfos.FirstOrDefault(media => media.Id.StartsWith(image));
          if (m != null)
          {
            m.ViewsetOverview = set.Id;
            if (filter.PreviewMode == "FilterPreviews")
            {
              m.PreviewUri = string.Empty;
            }

            viewsetElements.Add(m.Id);
          }
        }

        set.ViewsetMembers = viewsetElements;
      }

    }

    /// <summary>
    /// Asks for page "0" of size "0" filtered by card id, then keeps only an exact CardId match
    /// among the returned patients. An ApiException yields Guid.Empty. A patient Id that is not a
    /// GUID throws from new Guid, and that exception reaches the caller's catch.
    /// </summary>
    private Guid GetPatientIdFromCardId(string patientCardId)
    {
      try
      {
        var patientApi = new PatientServiceApiV4(_configuration.SidexisServerUrl);
        PatientListParams apiCall = new PatientListParams { PageSize = "0", PageIndex = "0", FirstName = null, LastName = null, DateOfBirth = null, DateOfLastMedia = null, CardId = patientCardId, OrderBy = null, OrderDirection = null, SearchMode = null };
        GetPatientListResponse apiResult = SidexisApiV4Mapper.MapPatientListResponse(patientApi.PatientList(apiCall).Result);
        var patient = apiResult.Patients.FirstOrDefault(item => item.CardId == patientCardId);
        return patient == null ? Guid.Empty : new Guid(patient.Id);
      }
      catch (SidexisLinkSidexisClient.Client.ApiException)
      {
        return Guid.Empty;
      }
    }

    private object OnGet2DImage(dynamic jsonRequest)
    {
      try
      {
        string requestedPatientId = jsonRequest.PatientId;
        string requestedMediaId = jsonRequest.MediaId;

        // The ids are inserted into the URL verbatim, and the image is requested in the
        // "filteredpng" format.
        string requestUri = _configuration.SidexisServerUrl + "/v4/patient/" + requestedPatientId + "/media/" + requestedMediaId + "/?format=filteredpng";

        // Rejects ids that make the URL malformed; for example, a media id containing a space
        // fails this check and returns 400 before any request is sent.
        if (!Uri.IsWellFormedUriString(requestUri, UriKind.Absolute))
        {
          string errorContent = "Requested image could not be retrieved due to invalid patient and/or media id";
          Logger.Error(string.Format("Error during {0} handling: {1} : {2}, Request:{3}", jsonRequest.CmdClass, HttpStatusCode.BadRequest, errorContent, ApiHelpers.AnonymizerRequest(jsonRequest)));
          return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, errorContent);
        }

        var fileApi = new FileApi(_configuration.SidexisServerUrl);
        GetFileResult fileResult = fileApi.GetFile(requestUri).Result;
        // The cast requires the file API to return a MemoryStream; any other stream type throws
        // InvalidCastException, which becomes 400.
        var fileStream = (System.IO.MemoryStream)fileResult.Stream;
        HttpStatusCode statusCode = fileResult.StatusCode;
        if (statusCode != HttpStatusCode.OK)
        {
          // A non-OK download status is translated by the mapper into the status sent back to the
          // client.
          return ApiHelpers.CreateStatusResult(SidexisApiV4Mapper.MapGetImageResponse(statusCode), "Requested image could not be retrieved.");
        }

        if (fileStream.Length == 0)
        {
          return ApiHelpers.CreateStatusResult(HttpStatusCode.NoContent, "Requested image could not be retrieved.");
        }

        // The client receives the path of the saved temp file in Uri, not the image data itself.
        string fileName = Filemanager.SaveImageToTempFolder(fileStream, requestedPatientId, requestedMediaId);
        // Forces a collection after handling a full image held in memory.
        GC.Collect();

        return ApiHelpers.CreateResultString(new Get2DImageResponse { Status = ApiHelpers.CreateStatus(HttpStatusCode.OK, "OK"), Uri = fileName });
      }
      catch (SidexisLinkSidexisClient.Client.ApiException ex)
      {
        Logger.Error(string.Format("Exception during {0} handling: {1} : {2}, Request:{3}", jsonRequest.CmdClass, ex.ErrorCode, ex.ErrorContent, ApiHelpers.AnonymizerRequest(jsonRequest)));
        return ApiHelpers.CreateStatusResult(ex.ErrorCode, ex.ErrorContent.ToString());
      }
      catch (Exception ex)
      {
        Logger.Error(string.Format("Exception during {0} handling: {1}, Request:{2}", jsonRequest.CmdClass, ex.Message, ApiHelpers.AnonymizerRequest(jsonRequest)));
        return ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, ex.Message);
      }
    }

    private string OnOpenMedia(dynamic jsonRequest)
    {
      try
      {
        return ApiHelpers.CreateStatusResult(HttpStatusCode.NotImplemented, "This function is not yet implemented");
      }
      catch (Exception ex)
      {
        Logger.Error(string.Format("Exception during {0} handling: {1} : {2}, Request:{3}", jsonRequest.CmdClass, ex.HResult, ex.Message, ApiHelpers.AnonymizerRequest(jsonRequest)));
        return ApiHelpers.CreateStatusResult(ex.HResult, ex.Message);
      }
    }

    /// <summary>
    /// Builds one unstarted task per entry with a non-empty PreviewUri. Each task gets a
    /// continuation that releases the semaphore, and the loop takes a slot before starting each
    /// task, so at most five run at once. With 12 previews, five start immediately and the sixth
    /// starts only when one of those finishes.
    /// </summary>
    private Status LoadPreviewImages(GetMediaInfoListResponse mediaListResponse)
    {
      try
      {
        Status statusResult = ApiHelpers.CreateStatus(HttpStatusCode.OK, "OK");
        var loaderTasks = new List<Task>();
        var maxTasks = 5; //compromise between speed and stability

        foreach (var mediaInfo in mediaListResponse.MediaInfos)
        {
          if (!string.IsNullOrEmpty(mediaInfo.PreviewUri))
          {
            loaderTasks.Add(PreviewImageLoadWorker(mediaInfo));
          }
        }

        using (var throttler = new SemaphoreSlim(maxTasks))
        {
          var postTasks = new List<Task>();

          // The continuation runs whether its loader succeeds or fails, so a failed download still
          // frees its slot and its exception is not rethrown here.
          loaderTasks.ForEach(t => postTasks.Add(t.ContinueWith(tsk => throttler.Release())));
          foreach (Task task in loaderTasks)
          {
            throttler.Wait(-1);
            task.Start();
          }

          // Waiting on the continuations rather than on the loaders guarantees that every Release
          // has run before the using block disposes the semaphore.
          Task.WaitAll(postTasks.ToArray());
        }

        GC.Collect();

        return statusResult;
      }
      catch (Exception ex)
      {
        Logger.Error("Could not fetch preview images. Reason: " + ex.ToString());
        return ApiHelpers.CreateStatus(HttpStatusCode.InternalServerError, "Could not fetch preview images. Reason: " + ex.Message);
      }
    }

    /// <summary>
    /// Returns a cold task; LoadPreviewImages starts it. On a cache hit by file name, the cached
    /// file is copied to the temp folder and its path replaces PreviewUri. Otherwise the preview is
    /// downloaded, saved and recorded in the cache. A non-OK download empties PreviewUri, so the
    /// client gets no preview for that entry.
    /// </summary>
    private Task PreviewImageLoadWorker(MediaInfo mediaInfo)
    {
      try
      {
        return new Task(() =>
        {
          string previewUri = mediaInfo.PreviewUri;
          string fileName = Filemanager.GetPreviewFileNameFromUri(previewUri);

          if (!string.IsNullOrEmpty(fileName))
          {
            string existingFile = _cache.GetFilePath(fileName);

            if (!string.IsNullOrEmpty(existingFile))
            {
              string path = Filemanager.SavePreviewImageToTempFolder(existingFile, previewUri);
              if (!string.IsNullOrEmpty(path))
              {
                // cache hit
                Logger.Debug("cache hit: " + fileName);
                mediaInfo.PreviewUri = path;
                return;
              }
            }
          }

          var fileApi = new FileApi(_configuration.SidexisServerUrl);
          GetFileResult fileResult = fileApi.GetFile(previewUri).Result;
          if (fileResult.StatusCode == HttpStatusCode.OK)
          {
            // Blocks this worker until the save finishes, because the next line reads the local
            // path it writes.
            SaveImageWorker(mediaInfo, (System.IO.MemoryStream)fileResult.Stream).Wait();
            // By this point PreviewUri holds the local saved path, and that path is what goes into
            // the cache.
            _cache.AddFileOverwriteExistingOne(mediaInfo.PreviewUri);
          }
          else
          {
            mediaInfo.PreviewUri = string.Empty;
          }
        });
      }
      catch (Exception ex)
      {
        throw new Exception("Could not fetch preview image ID=" + mediaInfo.Id + ", name=" + mediaInfo.Name + " from Sidexis server, reason: " + ex.Message);
      }
    }
  }
}
