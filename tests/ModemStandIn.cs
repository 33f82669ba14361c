/*
 * Runs stubs/modem.sh with start on creation and with stop on disposal, on a port path inside a
 * fresh temporary folder. The inbox file beside the port is written before start, and the PDUs
 * sent are read back from the log file beside it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace BeldaLor.Tests
{
	/// <summary>
	/// The modem stand-in of stubs/ on a pty in a folder of its own, for the time of a test.
	/// </summary>
	public class ModemStandIn : IDisposable
	{
		/// <summary>
		/// Four levels above the test assembly's folder, where stubs/modem.sh is looked for.
		/// </summary>
		public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ModemStandIn).Assembly.Location), "../../../.."));

		/// <summary>
		/// A new GUID per instance keeps each instance's port, inbox and log apart.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "modem-" + Guid.NewGuid().ToString("N"));
		public string Port { get { return Path.Combine(Folder, "modem"); } }
		public string Log { get { return Port + ".log"; } }

		public ModemStandIn(params string[] inbox)
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllLines(Port + ".inbox", inbox);
			Script("start");
		}

		public string[] Sent()
		{
			return File.Exists(Log) ? File.ReadAllLines(Log) : new string[0];
		}

		public void Dispose()
		{
			Script("stop");
			// This check lets Dispose run twice, as it does when a test has already disposed the
			// modem.
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
		}

		private void Script(string verb)
		{
			// WaitForExit makes start and stop finish before the caller goes on; bash must be on
			// the PATH.
			Process.Start("bash", Path.Combine(Root, "stubs/modem.sh") + " " + verb + " " + Port).WaitForExit();
		}
	}
}
