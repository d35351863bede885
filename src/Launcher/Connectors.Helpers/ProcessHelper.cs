/*
 * Builds and runs operating-system processes for connectors. BuildProcessStartInfo reads the
 * "commandLine" template from the parameters, has the injected extractor and builder fill its
 * placeholders from credentials and parameters, and has the injected process-information builder
 * split the result into file name and arguments. The other methods start processes, optionally
 * streaming standard output to a callback, look processes up by id or window, wait for or kill
 * them, and run tools synchronously with redirected output. Only the injected collaborators are
 * kept as state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Connectors.Contracts.Settings;
using Connectors.Helpers.CommandLine;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.Helpers
{
    public class ProcessHelper : IProcessHelper
    {
        private readonly ICommandLineBuilder _commandLineBuilder;
        private readonly ICommandLinePropertiesExtractor _commandLinePropertiesExtractor;
        private readonly IProcessInformationBuilder _processInformationBuilder;
        private readonly ILogger<ProcessHelper> _logger;

        public ProcessHelper(
            ICommandLineBuilder commandLineBuilder,
            ICommandLinePropertiesExtractor commandLinePropertiesExtractor,
            IProcessInformationBuilder processInformationBuilder,
            ILogger<ProcessHelper> logger)
        {
            _commandLineBuilder = commandLineBuilder ?? throw new ArgumentNullException(nameof(commandLineBuilder));
            _commandLinePropertiesExtractor = commandLinePropertiesExtractor ??
                                              throw new ArgumentNullException(nameof(commandLinePropertiesExtractor));
            _processInformationBuilder = processInformationBuilder ??
                                         throw new ArgumentNullException(nameof(processInformationBuilder));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public ProcessStartInfo BuildProcessStartInfo(IReadOnlyDictionary<string, string> parameters, ICredentials credentials)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            if (credentials == null)
            {
                throw new ArgumentNullException(nameof(credentials));
            }

            // A missing template leaves commandLineTemplate null, which the CommandLineBuilder
            // shown rejects with ArgumentNullException.
            parameters.TryGetValue("commandLine", out var commandLineTemplate);

            // The extractor leaves the commandLine entry out, so the template is never substituted
            // into itself.
            var properties = _commandLinePropertiesExtractor.ExtractCommandLineProperties(parameters, credentials);
            var commandLineCommand =
                _commandLineBuilder.BuildCommandLineCommand(commandLineTemplate, properties);

            return BuildCustomProcess(commandLineCommand);
        }

        public int StartProcess(ProcessStartInfo processInfo)
        {
            if (processInfo == null)
            {
                throw new ArgumentNullException(nameof(processInfo));
            }

            var process = new Process { StartInfo = processInfo };
            process.Start();

            // Only the id is returned; start options are used exactly as given, and the Process
            // object is not kept.
            return process.Id;
        }

        public Process StartProcess(ProcessStartInfo processInfo, Action<string> redirectOutput,
            Action<int> onProcessExited = null, string standardInText = null)
        {
            if (processInfo == null)
            {
                throw new ArgumentNullException(nameof(processInfo));
            }

            if (redirectOutput == null)
            {
                throw new ArgumentNullException(nameof(redirectOutput));
            }

            // These settings are written into the caller's ProcessStartInfo; redirection works
            // only without shell execution, hence UseShellExecute is forced to false.
            processInfo.RedirectStandardOutput = true;
            if (!string.IsNullOrEmpty(standardInText))
            {
                processInfo.RedirectStandardInput = true;
            }
            processInfo.UseShellExecute = false;

            // Exited is raised only when EnableRaisingEvents is true.
            var process = new Process
            {
                StartInfo = processInfo,
                EnableRaisingEvents = true
            };

            process.OutputDataReceived += (sender, e) =>
            {
                // Null data marks the end of the stream and blank lines are dropped, so the
                // callback never sees either.
                if (!string.IsNullOrEmpty(e.Data))
                {
                    redirectOutput.Invoke(e.Data);
                }
            };

            // ExitCode is read inside the handler, after the process has ended; a null
            // onProcessExited makes exit a no-op.
            process.Exited += (sender, e) => onProcessExited?.Invoke(process.ExitCode);

            process.Start();
            // StandardInput exists only after Start; the text is written as one line and the input
            // stream stays open.
            if (!string.IsNullOrEmpty(standardInText))
            {
                process.StandardInput.WriteLine(standardInText);
            }
            // BeginOutputReadLine may only be called after Start; from then on each output line
            // raises OutputDataReceived.
            process.BeginOutputReadLine();

            return process;
        }

        public Process GetProcessById(int processId)
        {
            try
            {
                // Process.GetProcessById throws for an id with no running process; every exception
                // is mapped to null, which WaitForExit and KillProcess treat as already exited.
                return Process.GetProcessById(processId);
            }
            catch (Exception)
            {
                // initially can be the process just does not exist yet
                return null;
            }
        }

        public Process FindProcessByName(string processName, string userSessionId = null)
        {
            // Returns the first process whose name matches case-insensitively (names carry no .exe
            // extension), that has a main window, and, when userSessionId is given, whose window
            // title contains it with case-sensitive ordinal matching.
            return Process.GetProcesses().FirstOrDefault(x =>
                x.ProcessName.Equals(processName, StringComparison.InvariantCultureIgnoreCase)
                && x.MainWindowHandle != IntPtr.Zero
                && (userSessionId == null || x.MainWindowTitle.Contains(userSessionId)));
        }

        public async Task WaitForExit(int processId)
        {
            // A process that is not found has already exited.
            var process = GetProcessById(processId);

            if (process != null)
            {
                // The blocking WaitForExit runs on a thread-pool thread so the caller can await
                // it.
                await Task.Run(() => { process.WaitForExit(); });
            }
        }

        public void KillProcess(int processId)
        {
            var process = GetProcessById(processId);

            if (process is null)
            {
                return;
            }

            KillProcessInternal(process);
        }

        public string GetCommandPath(string commandName)
        {
            // Resolves a tool to its full path by asking `which`; an unknown command gives empty
            // output, and only newlines are trimmed from the result.
            var process = Process.Start(new ProcessStartInfo
            {
                FileName = "which",
                Arguments = commandName,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            });

            string output;
            if (process != null)
            {
                // Output is read after the tool has exited and is disposed by ReadFromStream, so
                // it can't be read again.
                process.WaitForExit();

                output = ReadFromStream(process.StandardOutput).Trim('\n');
            }
            else
            {
                _logger.LogWarning(TextResources.ConnectorHelpers.WhichNotAvailable());
                output = string.Empty;
            }

            return output;
        }

        public Process ExecuteCommand(string commandPath, string arguments)
        {
            // A blank or nonexistent path, such as the empty result of GetCommandPath, logs a
            // warning and returns null; callers treat null as the tool being unavailable.
            if (string.IsNullOrWhiteSpace(commandPath) || !File.Exists(commandPath))
            {
                _logger.LogWarning(TextResources.ConnectorHelpers.CommandNotAvailable(commandPath));
                return null;
            }

            var process = Process.Start(new ProcessStartInfo
            {
                FileName = commandPath,
                Arguments = arguments,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            });

            if (process is null)
            {
                _logger.LogWarning(TextResources.ConnectorHelpers.CommandNotAvailable(commandPath));
                return null;
            }

            // The call blocks until the tool exits; its redirected output and error streams are
            // left unread for the caller.
            process.WaitForExit();

            return process;
        }

        private static string ReadFromStream(TextReader reader)
        {
            using (reader)
            {
                return reader.ReadToEnd();
            }
        }

        private void KillProcessInternal(Process process)
        {
            if (process == null)
            {
                throw new ArgumentNullException(nameof(process));
            }

            try
            {
                // The process may end between HasExited and Kill, and access can be denied; all
                // such exceptions are ignored, so killing is best effort.
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {
            }
        }

        private ProcessStartInfo BuildCustomProcess(string commandLineCommand)
        {
            // An empty or whitespace result, e.g. a template whose placeholders all resolved to
            // empty values, is rejected before splitting.
            if (string.IsNullOrWhiteSpace(commandLineCommand))
            {
                throw new ArgumentException(
                    TextResources.CommonConnector.ValueCannotBeNullOrWhitespace(), nameof(commandLineCommand));
            }

            var (fileName, args) = _processInformationBuilder.BuildProcessInformation(commandLineCommand);

            return new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = args
            };
        }
    }
}
