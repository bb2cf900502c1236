/*
 * Traces assembly loading in the current AppDomain once Install subscribes to its assembly-load,
 * first-chance exception and unhandled exception events. For each load, the handler walks the
 * current call stack to find the resolve callback or Load/LoadFrom/LoadFile call behind the load
 * and the method that triggered it, then builds a multi-line report. The exception handlers report
 * only file-load, file-not-found and type-load exceptions, adding FusionLog and stack trace lines
 * when enabled. Every report goes through a per-level Trace method, which filters by ShowTrace and
 * forwards to LowLevelTracer and, when LogFile is set, to a log file. ForceConsole and LogFile
 * should be set before Install, which reads them once; the other flags are read on every event.
 */
using VelnoLin.Fundamentals.ApplicationManagement.Native;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Runtime.ExceptionServices;

namespace VelnoLin.Fundamentals.ApplicationManagement.Debug
{
    /// <summary>
    /// Attach to AppDomain event(s) to print debug messages every time a new assembly
    /// is requested. This allow debugging of implicit dependencies in the construction
    /// of a complex application.
    /// </summary>
    public abstract class AssemblyLoadTracer
    {
        #region Fields

        /// <summary>
        /// Serializes the appends to the log file, since assembly-load and exception events can be
        /// raised on several threads at once.
        /// </summary>
        private static readonly object _LogLocker = new object();

        #endregion

        #region Properties

        /// <summary>
        /// Selects which levels are emitted at all: Warning, Issue, Error, Information and Message
        /// are each tested separately by the matching Trace method.
        /// </summary>
        public static TraceLevelFlags ShowTrace { get; set; }

        /// <summary>
        /// OnError adds FusionLog and stack lines to exception reports; OnMessage adds the full
        /// stack to every load report; OnInformation adds it only for loads done by a resolver
        /// outside this library's assembly.
        /// </summary>
        public static TraceLevelFlags ShowStackTrace { get; set; }

        /// <summary>
        /// Read only by Install, so setting it afterwards has no effect.
        /// </summary>
        public static bool ForceConsole { get; set; }

        /// <summary>
        /// A relative path is resolved against the AppDomain base directory when writing; null or
        /// empty disables file logging.
        /// </summary>
        public static string LogFile { get; set; }

        /// <summary>
        /// When set, each load of a non-dynamic assembly is checked for other loaded assemblies
        /// with the same simple name.
        /// </summary>
        public static bool WarnOnDuplicatedLoadings { get; set; }

        #endregion

        #region Methods

        // no need for thread safety, designed to be run once at application startup
        public static void Install()
        {
            // Redirect standard output to console
            if (ForceConsole && Kernel32.GetConsoleWindow() == IntPtr.Zero)
            {
                // Allocating the console before the handlers are attached lets the first traced
                // load already have a console to write to.
                Kernel32.AllocConsole();
            }

            // Starts each run with an empty log; Install checks the path as given, while Log
            // resolves a relative path against the base directory.
            if (!string.IsNullOrEmpty(LogFile) && File.Exists(LogFile))
            {
                File.Delete(LogFile);
            }

            // Each call to Install adds another handler with +=, so calling it twice would report
            // every event twice.
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;

            AppDomain.CurrentDomain.FirstChanceException += OnFirstChanceException;

            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        /// <summary>
        /// Builds one report for a load-related exception and passes it to logger; an exception of
        /// any other type, or null, leaves the builder empty and nothing is logged.
        /// </summary>
        private static void TraceLoadException(Action<string> logger, object exception)
        {
            // Assembly probably not found, version incompatibility, etc.
            var builder = new StringBuilder();
            if (exception is FileLoadException fileLoadException)
            {
                builder.AppendLine($"[FILE LOAD EXCEPTION] Message='{fileLoadException.Message}'");
                // FusionLog holds the binder's probing details; it is printed one indented line at
                // a time, and only under the OnError stack flag.
                if (!string.IsNullOrEmpty(fileLoadException.FusionLog) &&
                     ShowStackTrace.HasFlag(TraceLevelFlags.OnError))
                {
                    builder.AppendLine("--> FusionLog:");
                    foreach (var line in GetLines(fileLoadException.FusionLog))
                    {
                        builder.AppendLine($"  --> {line}");
                    }
                }
            }
            else if (exception is FileNotFoundException fileNotFoundException)
            {
                builder.AppendLine($"[FILE NOT FOUND EXCEPTION] Message='{fileNotFoundException.Message}'");

                if (!string.IsNullOrEmpty(fileNotFoundException.FusionLog) &&
                     ShowStackTrace.HasFlag(TraceLevelFlags.OnError))
                {
                    builder.AppendLine("--> FusionLog:");
                    foreach (var line in GetLines(fileNotFoundException.FusionLog))
                    {
                        builder.AppendLine($"  --> {line}");
                    }
                }
            }
            else if (exception is TypeLoadException typeLoadException)
            {
                builder.AppendLine($"[TYPELOAD EXCEPTION] Message='{typeLoadException.Message}'");
            }
            else if (exception is ReflectionTypeLoadException reflectionTypeLoadException)
            {
                // Nested loader exceptions are written into the parent builder, indented, instead
                // of being logged separately, so one type-load failure yields one report.
                Action<string> subLogger = str =>
                {
                    foreach (var line in GetLines(str))
                    {
                        builder.AppendLine($"  --> {line}");
                    }
                };
                builder.AppendLine($"[TYPELOAD EXCEPTION] Message='{reflectionTypeLoadException.Message}'");
                // Recursion reuses the same type tests for each loader exception, so only the
                // nested file-load, file-not-found or type-load ones add text.
                foreach (var ex in reflectionTypeLoadException.LoaderExceptions)
                {
                    TraceLoadException(subLogger, ex);
                }
            }

            // The cast below is only reached after one of the type tests above matched, so
            // exception is known to be an Exception here.
            if (builder.Length > 0)
            {
                if (ShowStackTrace.HasFlag(TraceLevelFlags.OnError) &&
                    !string.IsNullOrEmpty(((Exception)exception).StackTrace))
                {
                    builder.AppendLine($"--> StackTrace:");
                    foreach (var line in GetLines(((Exception)exception).StackTrace))
                    {
                        builder.AppendLine($"  --> {line.Trim()}");
                    }
                }

                logger(builder.ToString());
            }
        }

        private static void OnFirstChanceException(object sender, object args)
        {
            // First-chance exceptions fire for every throw, even those caught later, so they are
            // reported only as warnings.
            TraceLoadException(TraceWarning, ((FirstChanceExceptionEventArgs)args).Exception);
        }

        private static void OnUnhandledException(object sender, object args)
        {
            // ExceptionObject may not be an Exception; the as cast then gives null and nothing is
            // logged.
            TraceLoadException(TraceError, ((UnhandledExceptionEventArgs)args).ExceptionObject as Exception);
        }

        private static void OnAssemblyLoad(object sender, object args)
        {
            var assemblyLoadEventArgs = (AssemblyLoadEventArgs)args;
            // try to identify the code
            MethodBase resolverMethod = null,
                       triggerMethod = null;

            // Frame 0 is this handler; higher indexes go towards the outermost caller, so i - 1 is
            // the callee and i + 1 the caller of frame i.
            var stackTrace = new StackTrace();
            var frames = stackTrace.GetFrames();

            // Look for an assembly resolve callback
            for (int i = 0; i < frames?.Length - 1; i++)
            {
                var method = frames[i].GetMethod();
                if (method.DeclaringType == typeof(AppDomain) &&
                    method.Name == "OnAssemblyResolveEvent")
                {
                    // The frame just above the runtime's resolve dispatcher is the resolve handler
                    // itself, and the frame below it is the code whose request needed resolving.
                    resolverMethod = frames[i - 1].GetMethod();
                    triggerMethod = frames[i + 1].GetMethod();
                    break;
                }
            }

            // Otherwise look for an explicit Load, LoadFrom or LoadFile call
            if (resolverMethod == null && triggerMethod == null)
            {
                for (int i = 0; i < frames?.Length - 1; i++)
                {
                    var method = frames[i].GetMethod();
                    // Matches explicit loads through AppDomain or Assembly by method name only, so
                    // any overload counts.
                    if ((method.DeclaringType == typeof(AppDomain) || method.DeclaringType == typeof(Assembly)) &&
                        (method.Name == "Load" || method.Name == "LoadFrom" || method.Name == "LoadFile"))
                    {
                        resolverMethod = method;
                        triggerMethod = frames[i + 1].GetMethod();
                        break;
                    }
                }
            }

            // Failed to identify a trigger method, use the caller of the load event
            if (resolverMethod == null && triggerMethod == null)
            {
                // Last fallback: no resolver is known, and the trigger is whatever called the
                // runtime's load-event dispatcher.
                for (int i = 0; i < frames?.Length - 1; i++)
                {
                    var method = frames[i].GetMethod();
                    if (method.DeclaringType == typeof(AppDomain) &&
                        method.Name == "OnAssemblyLoadEvent")
                    {
                        triggerMethod = frames[i + 1].GetMethod();
                        break;
                    }
                }
            }

            var builder = new StringBuilder();

            // Get resolver info
            string resolverString;
            if (resolverMethod != null)
            {
                // For example a handler Foo.Resolver.Resolve gives "Foo.Resolver.Resolve()".
                resolverString = resolverMethod.DeclaringType?.FullName + "." + resolverMethod.Name + "()";
            }
            else
            {
                resolverString = "<Unknown>";
            }

            // Loads resolved by code outside the assembly of RelaxedAssemblyResolver are reported
            // at Information level rather than Message level, and may get a stack trace under
            // OnInformation.
            var isForeignResolver = resolverMethod != null &&
                                    resolverMethod.DeclaringType?.Assembly !=
                                      typeof(RelaxedAssemblyResolver).Assembly;

            builder.AppendLine(
                $"[ASSEMBLY LOADED] Resolver='{resolverString}', Assembly='{assemblyLoadEventArgs.LoadedAssembly.FullName}'");
            // When no trigger was found the null-conditional operators leave the names empty,
            // printing "'.()'".
            builder.AppendLine($"--> Trigger: '{triggerMethod?.DeclaringType?.FullName}.{triggerMethod?.Name}()'");
            builder.AppendLine($"--> File: '{assemblyLoadEventArgs.LoadedAssembly.Location}'");

            if (ShowStackTrace.HasFlag(TraceLevelFlags.OnMessage) ||
                (isForeignResolver && ShowStackTrace.HasFlag(TraceLevelFlags.OnInformation)))
            {
                if (frames != null)
                {
                    builder.AppendLine("--> StackTrace:");

                    // Lists every frame, including this handler, one line per method.
                    foreach (var item in frames)
                    {
                        var method = item.GetMethod();

                        builder.AppendLine(
                            $"  --> {method.DeclaringType?.FullName}.{method.Name}()");
                    }
                }
            }

            if (isForeignResolver)
            {
                TraceInformation(builder.ToString());
            }
            else
            {
                TraceMessage(builder.ToString());
            }

            // Warn on duplicated assembly load
            if (WarnOnDuplicatedLoadings &&
                !assemblyLoadEventArgs.LoadedAssembly.IsDynamic &&
                AppDomain.CurrentDomain.GetAssemblies().Count(
                    assembly => assembly.GetName().Name ==
                            assemblyLoadEventArgs.LoadedAssembly.GetName().Name) > 1)
            {
                var duplicatesBuilder = new StringBuilder();
                duplicatesBuilder.AppendLine(
                    $"Assembly '{assemblyLoadEventArgs.LoadedAssembly.GetName().Name}' is loaded multiple times");
                // Lists every loaded copy with its location and full name, so differing versions
                // or paths can be compared.
                foreach (var current in AppDomain.CurrentDomain.GetAssemblies().Where(
                    assembly => assembly.GetName().Name == assemblyLoadEventArgs.LoadedAssembly.GetName().Name))
                {
                    duplicatesBuilder.AppendLine(
                        $"--> {current.Location} [{current.FullName}]");
                }

                TraceIssue(duplicatesBuilder.ToString());
            }
        }

        /// <summary>
        /// Yields lines lazily; the reader is disposed when enumeration ends.
        /// </summary>
        static IEnumerable<string> GetLines(string text)
        {
            using (var reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    yield return line;
                }
            }
        }

        /// <summary>
        /// Writes text to the log file with a prefix such as "&lt;timestamp&gt; info: " on the
        /// first line and continuation lines padded with as many spaces as the prefix is long, so
        /// they line up under the first line's text.
        /// </summary>
        static void Log(string prefix, object text)
        {
            prefix = string.Format("{0} {1}", DateTime.Now, prefix);

            if (!string.IsNullOrEmpty(LogFile))
            {
                var resolvedPath = Path.IsPathRooted(LogFile) ? LogFile : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LogFile);

                lock (_LogLocker)
                {
                    // AppendAllText adds no newline, so the first line of text is appended right
                    // after the prefix on the same line.
                    File.AppendAllText(resolvedPath, prefix);
                    using (var reader = new StringReader(Convert.ToString(text)))
                    {
                        string line = reader.ReadLine();
                        // When text converts to an empty string, ReadLine returns null here and
                        // AppendAllLines writes it as an empty line, ending the prefixed line.
                        File.AppendAllLines(resolvedPath, new [] { line });

                        while ((line = reader.ReadLine()) != null)
                        {
                            File.AppendAllLines(resolvedPath, new[] { new string(' ', prefix.Length) + line });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each Trace method gates on its own ShowTrace flag, then sends the same text both to
        /// LowLevelTracer and to the log file.
        /// </summary>
        private static void TraceWarning(object text)
        {
            if (ShowTrace.HasFlag(TraceLevelFlags.OnWarning))
            {
                LowLevelTracer.TraceWarning(text);
                Log("warn: ", text);
            }
        }

        private static void TraceIssue(object text)
        {
            if (ShowTrace.HasFlag(TraceLevelFlags.OnIssue))
            {
                LowLevelTracer.TraceIssue(text);
                Log("issue: ", text);
            }
        }

        private static void TraceError(object text)
        {
            if (ShowTrace.HasFlag(TraceLevelFlags.OnError))
            {
                LowLevelTracer.TraceError(text);
                Log("error: ", text);
            }
        }

        private static void TraceInformation(object text)
        {
            if (ShowTrace.HasFlag(TraceLevelFlags.OnInformation))
            {
                LowLevelTracer.TraceInformation(text);
                Log("info: ", text);
            }
        }

        private static void TraceMessage(object text)
        {
            if (ShowTrace.HasFlag(TraceLevelFlags.OnMessage))
            {
                LowLevelTracer.TraceMessage(text);
                Log("trace: ", text);
            }
        }

        #endregion
    }
}
