/*
 * Writes coloured, prefixed messages to the console. Five severity helpers each fix a prefix and
 * two colours, then forward to one shared writer. That writer locks Console.Out so one message's
 * lines stay together, and it restores the earlier foreground colour afterwards.
 */
using System;
using System.IO;
using System.Threading;

namespace VelnoLin.Fundamentals.ApplicationManagement.Debug
{
	internal abstract class LowLevelTracer
	{
		public static void Trace(object prefix, ConsoleColor prefixColor, object text, ConsoleColor textColor)
		{
			TextWriter output = Console.Out;
			bool lockTaken = false;
			try
			{
				// lockTaken is set only if the lock was actually acquired, so the outer finally
				// exits the monitor only when it is held.
				Monitor.Enter(output, ref lockTaken);
				ConsoleColor foregroundColor = Console.ForegroundColor;
				try
				{
					Console.ForegroundColor = prefixColor;
					Console.Write((string)prefix);
					Console.ForegroundColor = textColor;
					// The prefix is cast to string, so a non-string prefix throws
					// InvalidCastException; the text is converted, so any object is accepted.
					using (StringReader stringReader = new StringReader(Convert.ToString(text)))
					{
						// The first line follows the prefix directly. Each later line is padded
						// with spaces as wide as the prefix, for example six spaces for "warn: ".
						Console.WriteLine(stringReader.ReadLine());
						string line;
						while ((line = stringReader.ReadLine()) != null)
						{
							Console.WriteLine(new string(' ', ((string)prefix).Length) + line);
						}
					}
				}
				finally
				{
					// Runs even if writing throws, so the console colour is not left changed.
					Console.ForegroundColor = foregroundColor;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(output);
				}
			}
		}

		public static void TraceWarning(object text)
		{
			LowLevelTracer.Trace("warn: ", ConsoleColor.DarkYellow, text, ConsoleColor.Gray);
		}

		public static void TraceIssue(object text)
		{
			LowLevelTracer.Trace("issue: ", ConsoleColor.Red, text, ConsoleColor.DarkYellow);
		}

		public static void TraceError(object text)
		{
			LowLevelTracer.Trace("error: ", ConsoleColor.Red, text, ConsoleColor.Red);
		}

		public static void TraceInformation(object text)
		{
			LowLevelTracer.Trace("info: ", ConsoleColor.Yellow, text, ConsoleColor.Gray);
		}

		public static void TraceMessage(object text)
		{
			LowLevelTracer.Trace("trace: ", ConsoleColor.White, text, ConsoleColor.Gray);
		}
	}
}
