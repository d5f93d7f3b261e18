/*
 * Measures how long an action runs, and can log that duration at info level.
 */
using System;
using System.Diagnostics;
using log4net;

namespace DependDB.Util {
	public static class Timer {
		public static TimeSpan Time(Action timed) {
			Stopwatch watch = new Stopwatch();
			watch.Start();
			timed();
			watch.Stop();
			return watch.Elapsed;
		}

		public static void TimeAndLog(Action timed, ILog log, string description) {
			// If the action throws, the exception passes on and nothing is logged.
			TimeSpan duration = Time(timed);
			// The description becomes a format string, so braces in it are escaped.
			description = description.Trim().Replace("{", "{{").Replace("}", "}}");
			// "Parsing" logs "Parsing took 1.5 seconds.", and "Parsing done." logs "Parsing done.
			// (Took 1.5 seconds)".
			string loggedString = description.EndsWith(".") ? description + " (Took {0} seconds)" : description + " took {0} seconds.";
			log.InfoFormat(loggedString, duration.TotalSeconds);
		}
	}
}
