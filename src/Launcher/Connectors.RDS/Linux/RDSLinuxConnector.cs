/*
 * Starts an RDP client process on Linux for one user session and tracks it until it ends. Connect
 * launches the client with the RDP file and session id on the command line and writes the password
 * lines to its standard input. It then hands CheckProcessState to the base class's
 * WaitForProcessStart and emits the connection window once a window is found. Monitor waits for
 * the process to exit and reports the end of the connection, and Cleanup kills and disposes the
 * process. StartProcess must run first, because it sets the process and output-reading tasks that
 * the later calls read.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.Helpers.Window;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.RDS.Linux
{
	public class RDSLinuxConnector : RDSConnectorBase
	{
		private readonly ILinuxWindowHelper _linuxWindowHelper;

		/// <summary>
		/// Set in Connect before the start wait, so Monitor and Cleanup can reach the process even
		/// when the start fails.
		/// </summary>
		private Process _process;
		/// <summary>
		/// Reads start right after launch; their results are read only once the process has exited.
		/// </summary>
		private Task<string> _standardOutput;
		private Task<string> _standardError;

		public RDSLinuxConnector(Guid userSessionId, IConnectorEventHandler connectorEventHandler,
			IConnectorFocusService connectorFocusService, ConnectorSettings connectorSettings,
			IConnectionSettings connectionSettings, ICredentials credentials, ILogger<RDSConnectorBase> logger,
			IProcessHelper processHelper, IResourceReader resourceReader, IFileHelper fileHelper,
			ILinuxWindowHelper linuxWindowHelper)
			: base(userSessionId, connectorEventHandler, connectorFocusService, connectorSettings, connectionSettings,
				credentials, logger, processHelper, resourceReader, fileHelper)
		{
			_linuxWindowHelper = linuxWindowHelper ?? throw new ArgumentNullException(nameof(linuxWindowHelper));
		}

		protected override async Task<bool> Connect()
		{
			var gateway = GetConnectionParameter("gateway");

			_process = StartProcess(gateway);
			var isStarted = await WaitForProcessStart(() => CheckProcessState(_process));
			if (isStarted)
			{
				var window = _linuxWindowHelper.GetConnectionWindow(UserSessionId);
				EmitConnectionWindow(window);
			}

			return isStarted;
		}

		private Process StartProcess(string gateway)
		{
			// A configured client path wins when it is not blank; otherwise the fixed default path
			// is used.
			var rdpClientFile = !string.IsNullOrWhiteSpace(ConnectorSettings.RDPClientPath)
				? ConnectorSettings.RDPClientPath
				: "/opt/freerdp-nightly/bin/xfreerdp";

			var rdpStartInfo = new ProcessStartInfo
			{
				FileName = rdpClientFile,
				UseShellExecute = false,
				// The passwords are read from standard input, out of the process list.
				Arguments = $"{RdpFileName} /gfx /t:{UserSessionId} /from-stdin:force",
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};

			if (GetSuppressCertWarn())
			{
				rdpStartInfo.Arguments += " /cert-ignore";
			}

			if (!string.IsNullOrWhiteSpace(gateway))
			{
				var user = !string.IsNullOrEmpty(Credentials.Domain)
					? Credentials.Domain + @"\" + Credentials.Username
					: Credentials.Username;
				rdpStartInfo.Arguments += " " + QuoteArgument("/gu:" + user);
			}

			var process = new Process { StartInfo = rdpStartInfo };
			process.Start();
			// The first line is always written; the second is written only with a gateway, the
			// same condition that adds the /gu: argument.
			process.StandardInput.WriteLine(Credentials.Password);
			if (!string.IsNullOrWhiteSpace(gateway))
			{
				process.StandardInput.WriteLine(Credentials.Password);
			}

			process.StandardInput.Close();

			// The client's output is read all along, so that it never blocks on a full pipe.
			_standardOutput = process.StandardOutput.ReadToEndAsync();
			_standardError = process.StandardError.ReadToEndAsync();
			return process;
		}

		/// <summary>
		/// Wraps the argument in double quotes. Backslashes are counted and emitted literally
		/// unless a quote follows, in which case they are doubled plus one escaping backslash.
		/// Trailing backslashes are doubled because the closing quote follows them. E.g. a\"b
		/// becomes "a\\\"b", and null or empty gives "".
		/// </summary>
		private static string QuoteArgument(string argument)
		{
			var builder = new StringBuilder("\"");
			var backslashes = 0;
			foreach (var c in argument ?? string.Empty)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}

				builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
				backslashes = 0;
				builder.Append(c);
			}

			builder.Append('\\', backslashes * 2);
			builder.Append('"');
			return builder.ToString();
		}

		/// <summary>
		/// Returns an empty string for any input; the password reaches the client only through
		/// standard input in StartProcess.
		/// </summary>
		protected override string GetPassword(string password)
		{
			return string.Empty;
		}

		protected override async Task Monitor()
		{
			if (_process != null)
			{
				LogMessage(TextResources.RdsConnector.StartListeningProcess(_process.Id), LogLevel.Information);
				// WaitForExit blocks, so it runs on a thread-pool thread while this method awaits
				// it.
				await Task.Run(() => _process.WaitForExit());
				LogMessage(TextResources.RdsConnector.StopListeningProcess(_process.Id), LogLevel.Information);
				await OnConnectionEnded(TextResources.RdsConnector.ProcessExited());
			}
			else
			{
				await OnConnectionEnded(TextResources.RdsConnector.ProcessIdNotKnown());
			}
		}

		protected override Task Cleanup()
		{
			if (_process != null)
			{
				// Setting the field to null afterwards makes a second Cleanup call do nothing.
				ProcessHelper.KillProcess(_process.Id);
				_process.Dispose();
				_process = null;
			}

			return Task.CompletedTask;
		}

		private ProcessState CheckProcessState(Process process)
		{
			// Process is not created, should not be possible
			if (process == null)
			{
				return new ProcessState(ProcessStates.Unknown);
			}

			// Process can not connect or user closed the application, an error output is written
			if (process.HasExited)
			{
				// Result waits for each stream's read to finish; the helper derives the error
				// message from standard error and standard output.
				var errorMessage = LinuxErrorsHelper.GetErrorMessageFromOutput(_standardError.Result, _standardOutput.Result);
				return new ProcessState(ProcessStates.Failed, errorMessage);
			}

			try
			{
				// Search for a window, but could not find one
				return _linuxWindowHelper.SearchForWindow(UserSessionId)
					? new ProcessState(ProcessStates.Ready)
					: new ProcessState(ProcessStates.Unknown);
			}
			catch (InvalidOperationException)
			{
				// An InvalidOperationException from the window search is reported as a failed
				// start with the XdoToolNotAvailable text rather than propagated.
				return new ProcessState(ProcessStates.Failed, TextResources.RdsConnector.XdoToolNotAvailable());
			}
		}
	}
}
