/*
 * Runs in one of three roles chosen from the command line and the registry. With a "proxycall"
 * argument it claims a named system mutex and hosts the link server in this process. Otherwise, if
 * a registry value names a pass-through application and no "passthroughcall" argument is present,
 * it runs that application with the command file path and echoes its stdout. In all other cases it
 * acts as a proxy: it starts a hidden server copy of itself when no process holds the mutex, sends
 * the absolute command file path over a named pipe and writes the server's reply to stdout; errors
 * also go to stdout as status results.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Threading;

using Microsoft.Win32;

using SidexisLinkServer;
using SidexisLinkServer.API;

namespace SidexisLink
{
  public class Program
  {
    #region CTor/DTor/Attributes
    /// <summary>
    /// The server must listen on this same pipe name for the proxy's connect to succeed.
    /// </summary>
    private const string PipeName = "SidexisLinkPipe";
    /// <summary>
    /// Set by EnsureSingleServerInstance; in server mode it stays referenced and owned for the life
    /// of the process, so its ownership marks that a server is running.
    /// </summary>
    private static Mutex _proxyToServerMutex = null;
    #endregion CTor/DTor/Attributes
    #region Interface

    #region Main
    public static void Main(string[] args)
    {
      try
      {
        // first do some early sanity checks

        // check the calling syntax of the server
        if (!CheckUsage(args))
          return;

        // called with the proxycall option => acting as SidexisLink server
        if (Environment.GetCommandLineArgs().Any(item => item.Contains("proxycall")))
        {
          // Only the process that wins the mutex becomes the server; any later "proxycall" start
          // returns without output. The role test above matches any raw argument containing
          // "proxycall", such as "/proxycall".
          if (!EnsureSingleServerInstance())
            return;
          DoSidexisLinkActions();
        }
        else
        {
          // use passthrough application requested by registry
          // we handle the native wrapper calling style with the "-passthroughcall" option 
          string passthroughApplicationPath = CheckPassthroughApplication();
          // Both a null result (key or value absent) and an empty one fall through to proxy mode.
          if (!string.IsNullOrEmpty(passthroughApplicationPath))
          {
            DoPassthroughActions(passthroughApplicationPath, args);
          }
          else
          {
            // check if server is started
            if (!CheckAndStartSidexisLinkInstance())
              return;
            DoProxyActions();
          }
        }
      }
      catch (Exception ex)
      {
        // Escaping exceptions become a 500 status text on stdout instead of a crash, because
        // callers read every result from stdout.
        Console.WriteLine(ApiHelpers.CreateStatusResult(HttpStatusCode.InternalServerError, $"SidexisLinkProxy error. Exception was '{ex.Message}'."));
      }
    }
    #endregion Main
    #endregion Interface

    #region Implementation (Part 1)

    #region CheckUsage
    private static bool CheckUsage(string[] args)
    {
      // args excludes the executable name, so at least one entry (the JSON command file path) is
      // required.
      if (args.Length < 1)
      {
        Console.WriteLine(ApiHelpers.CreateStatusResult(HttpStatusCode.BadRequest, "Invalid SidexisLink calling syntax. JSON command file is missing."));
        return false;
      }
      return true;
    }
    #endregion CheckUsage

    #region DoPassthroughActions
    private static void DoPassthroughActions(string passthroughApplicationPath, string[] args)
    {
      try
      {
        // get command file
        string arguments = $"{EnsureValidCommandFilePath(args)} -passthroughcall";

        // start process
        Process p = new Process()
        {
          StartInfo = {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            CreateNoWindow = true,
            FileName = passthroughApplicationPath,
            Arguments = arguments
          }
        };
        // The flag appended to the arguments makes CheckPassthroughApplication return empty when
        // the child is this same program, so it goes to proxy mode instead of forwarding again.
        p.Start();

        // read stdout
        string output = p.StandardOutput.ReadToEnd();

        // wait for process
        p.WaitForExit();
        // Output is read to the end before WaitForExit; the reverse order can deadlock once the
        // child fills the redirected stdout buffer.
        p.Close();

        // return passthrough application results
        Console.WriteLine(output);
      }
      catch (Exception ex)
      {
        Console.WriteLine(ApiHelpers.CreateStatusResult(HttpStatusCode.InternalServerError, $"SidexisLinkProxy passthrough error. Exception was '{ex.Message}'."));
      }
    }
    #endregion DoPassthroughActions

    #region DoProxyActions
    private static void DoProxyActions()
    {
      ConnectBackendServerAndHandleCommand();
    }
    #endregion DoProxyActions

    #region DoSidexisLinkActions
    private static void DoSidexisLinkActions()
    {
      Console.WriteLine("Server");
      SidexisLinkServer.SidexisLinkServer server = new SidexisLinkServer.SidexisLinkServer();
      server.Run();
    }
    #endregion DoSidexisLinkActions

    #endregion Implementation (Part 1)

    #region Implementation (Part 2)
    #region Passthrough
    #region EnsureSingleServerInstance
    private static bool EnsureSingleServerInstance()
    {
      try
      {
        // Opens or creates the system-wide mutex without taking it, then tries to take it without
        // waiting: true means this thread now owns it, false means another process owns it or the
        // attempt failed.
        _proxyToServerMutex = new Mutex(false, "{897FD8F8-5790-4D50-99B6-1EC503F64B31}");

        // file a non blocking request to enter Mutex
        if (!_proxyToServerMutex.WaitOne(TimeSpan.Zero, true))
          return false;

        return true;
      }
      catch (AbandonedMutexException)
      {
        // the previous owner ended without releasing; ownership now belongs to this thread
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
    #endregion EnsureSingleServerInstance

    #region CheckPassthroughApplication
    private static string CheckPassthroughApplication()
    {
      if (Environment.GetCommandLineArgs().Any(item => item.Contains("passthroughcall")))
        return string.Empty;
      // Registry.GetValue returns null when the key or value is missing; a non-string value makes
      // the cast throw, which Main reports as a 500 result.
      return (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Evvovik\SidexisLink", "PassThrough", null);
    }
    #endregion CheckPassthroughApplication
    #endregion Passthrough

    #region Proxy
    #region CheckAndStartSidexisLinkInstance
    private static bool CheckAndStartSidexisLinkInstance()
    {
      // Taking the mutex is only a probe here: success means no server owns it.
      if (EnsureSingleServerInstance())
      {
        // Released at once so the newly started server process can acquire it; when the probe
        // fails, a running server is assumed and true is returned.
        _proxyToServerMutex.ReleaseMutex();
        // The new server may not be listening yet; the 15-second connect timeout in
        // ConnectBackendServerAndHandleCommand covers its start-up.
        return StartSidexisLink(Process.GetCurrentProcess().MainModule.FileName, "/proxycall");
      }
      return true;
    }
    #endregion CheckAndStartSidexisLinkInstance

    #region StartSidexisLink
    private static bool StartSidexisLink(string path, string arguments)
    {
      try
      {
        Process.Start(new ProcessStartInfo(path)
        {
          Arguments = arguments,
          CreateNoWindow = true,
          UseShellExecute = true,
          WindowStyle = ProcessWindowStyle.Hidden
        });
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(ApiHelpers.CreateStatusResult(HttpStatusCode.InternalServerError, $"Error during server start. Exception was '{ex.Message}'."));
        return false;
      }
    }
    #endregion StartSidexisLink

    #region ConnectBackendServerAndHandleCommand
    private static void ConnectBackendServerAndHandleCommand()
    {
      // Rejoins the raw arguments, minus the executable and any "passthroughcall" flag, with
      // spaces, so an unquoted path split at spaces is rebuilt: C:\My and Files\c.json become
      // C:\My Files\c.json, then made absolute against this process's working directory.
      string commandPath = Path.GetFullPath(string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Where(item => !item.Contains("passthroughcall"))));
      try
      {
        NamedPipeClientStream pipeClient = new NamedPipeClientStream(
          ".", PipeName,
          PipeDirection.InOut,
          PipeOptions.None,
          TokenImpersonationLevel.Impersonation);
        // Waits up to 15000 ms for the pipe to become available; expiry raises the
        // TimeoutException handled below.
        pipeClient.Connect(15000);

        StreamString streamString = new StreamString(pipeClient);
        // One request and one reply per connection: the path goes out, then the single reply
        // string is read back.
        streamString.WriteString(commandPath);

        // read all and don't parse response => this will be forwarded to the calling application without changes
        Console.Write(streamString.ReadString());
        pipeClient.Close();
      }
      catch (TimeoutException)
      {
        Console.WriteLine(ApiHelpers.CreateStatusResult(HttpStatusCode.InternalServerError, $"A timeout was reached while waiting for SidexisLink pipe server connection."));
      }
      catch (Exception ex)
      {
        Console.WriteLine(ApiHelpers.CreateStatusResult(HttpStatusCode.InternalServerError, $"Error during proxy to server communication. Exception was '{ex.Message}'."));
      }
    }
    #endregion ConnectBackendServerAndHandleCommand
    #endregion Proxy

    #region Helpers
    #region AddQuotesIfRequired
    private static string AddQuotesIfRequired(string path)
    {
      if (string.IsNullOrEmpty(path))
        return string.Empty;
      // For example, C:\a b.json becomes "C:\a b.json", while C:\x.json is returned unchanged.
      return path.Contains(" ") ? "\"" + path + "\"" : path;
    }
    #endregion AddQuotesIfRequired

    #region EnsureValidCommandFilePath
    private static string EnsureValidCommandFilePath(string[] args)
    {
      // The count drops by one when any argument contains "passthroughcall", which relies on that
      // flag being last. For args {C:\My, Files\c.json}, nArgs is 2 and the result is "C:\My
      // Files\c.json" with quotes.
      int nArgs = args.Length;
      if (args.Any(item => item.Contains("passthroughcall")))
        --nArgs;

      if (nArgs == 1)
        return AddQuotesIfRequired(args[0]);

      string commandPath = string.Empty;
      for (int i = 0; i < nArgs; ++i)
        commandPath += $"{args[i]} ";
      return AddQuotesIfRequired(commandPath.Trim());
    }
    #endregion EnsureValidCommandFilePath
    #endregion Helpers

    #endregion Implementation (Part 2)
  }
}
