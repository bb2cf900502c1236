/*
 * Contracts for hosting web content in a browser. IBrowserControlFactory creates an
 * IBrowserControl or an IBrowserHostControl for a chosen AppServicesVersion, and an
 * IEventDispatcher for sending events. Custom requests are handled through
 * IApiRequestHandlerFactory registrations, whose IControllerAction items test an IRequestProxy and
 * write their response through an IResourceHandlerProxy.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;


namespace Evvovik.Sidexis.Business.Common.Contracts.WebContentBase;

public interface IBrowserControl : IDisposable
{
    string Address { get; set; }

    bool CanGoBack { get; }

    event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

    void Reload();

    void Back();

    void Load(string url);

    bool AllowDrop { get; set; }

    bool IsBrowserInitialized { get; }

    AppServicesVersion ApiVersion { get; set; }

    bool ActiveElementAcceptsTextInput();

    void TriggerCleanupMethod();

    void SetCanGoBack(bool state);

    void SetCanGoForward(bool state);

    void AddLoadErrorHandler(Action onError);

    void AddLoadingStateChangedHandler(Action<bool> onStateChanged);

    void AddPreviewKeyDownHandler(KeyEventHandler action);

    void AddPreviewDropHandler(Action<object, DragEventArgs> onPreviewDrop);

    void RegisterInJavascriptObjectRepository(string key, object objectToBind, bool isAsync = false);

    void SetUniversalAccessFromFileUrls(bool state);

    void SetFileAccessFromFileUrls(bool state);

    /// <summary>
    /// Takes, for the given protocol and URL, a factory whose GetActions call supplies the
    /// IControllerAction handlers.
    /// </summary>
    void RegisterApiRequestHandlerFactory(string protocol, string url, IApiRequestHandlerFactory factory);

    void RegisterFolderSchemeHandlerFactory(string protocol, string url, string assetPath);
}

public interface IBrowserControlFactory
{
    IBrowserControl CreateBrowserControl(AppServicesVersion version);

    void ApplyV5Settings(IBrowserControl browser);

    /// <summary>
    /// The last five parameters are optional and default to no authentication Uri,
    /// DeviceAuthenticationReason.Unknown, and a null secret, thumbprint and authority list, so
    /// callers that need no authentication can leave all of them out.
    /// </summary>
    IBrowserHostControl CreateBrowserHostControl(
        AppServicesVersion version,
        VelnoLin.Fundamentals.Logging.Contracts.ILoggerService loggerService,
        KeyboardCommandManager.Contracts.IKeyboardCommandDispatcher keyboardCommandDispatcher,
        string loadingLabelText,
        string errorLabelText,
        Action<object, Guid> handleRequestNavigationToMediaWorkspace,
        Action<object, Guid> handleRequestNavigationToDeviceSelection,
        Uri? authenticationUri = null,
        Security.DeviceAuthenticationReason authenticationReason = Security.DeviceAuthenticationReason.Unknown,
        byte[]? secret = null,
        string? serverThumbprint = null,
        string[]? knownServerAuthorities = null);

    IEventDispatcher CreateEventDispatcher();
}

/// <summary>
/// MatchesWith tests whether a request fits this action; Execute runs asynchronously and writes the
/// response through the resource handler proxy.
/// </summary>
public interface IControllerAction
{
    bool MatchesWith(IRequestProxy request);

    Task Execute(IRequestProxy request, IResourceHandlerProxy resourceHandler);
}

public interface IEventDispatcher
{
    /// <summary>
    /// If the payload is omitted, it defaults to an empty string.
    /// </summary>
    Task SendEvent(string eventType, string payload = "");
}

public interface IRequestProxy
{
    string GetHeader(string key);
    string GetUrl();
    string GetMethod();
}

/// <summary>
/// Setters that build a response: length, MIME type, status code, body stream and headers.
/// GetMimeTypeFor maps a file extension to a MIME type.
/// </summary>
public interface IResourceHandlerProxy
{
    void SetResponseLength(long responseLength);
    void SetMimeType(string mimeType);
    void SetHttpStatusCode(HttpStatusCode httpStatusCode);
    void SetStream(Stream stream);
    void SetHeaders(string key, string value);
    string GetMimeTypeFor(string extension);
    void SetAutoDisposeStream(bool state);
}

/// <summary>
/// Declares its own Dispose but does not inherit IDisposable, so a using statement cannot be
/// applied to it.
/// </summary>
public interface IBrowserHostControl
{
    void Dispose();
    void NavigateTo(string url);
    void OnLoadError(Action callback);
}
