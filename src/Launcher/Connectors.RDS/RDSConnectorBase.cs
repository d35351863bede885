/*
 * Builds the .rdp file that the derived connectors launch from. Initialize runs CreateRdpFile,
 * which joins embedded templates in a fixed order: screen, base, then the optional resource and
 * gateway sections. It fills their placeholders from the settings and credentials, writes a temp
 * file and stores the path in RdpFileName for subclasses to use. Subclasses supply the password
 * line through GetPassword, and the helpers read the host and parameters from ConnectionSettings.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Connectors.Contracts.Connector;
using Connectors.Contracts.Settings;
using Connectors.Helpers;
using Connectors.RDS.Windows;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.RDS
{
    public abstract class RDSConnectorBase : ConnectorBase, IRDSConnector
    {
        protected readonly IProcessHelper ProcessHelper;
        private readonly IResourceReader _resourceReader;
        private readonly IFileHelper _fileHelper;

        /// <summary>
        /// Returns the whole text that replaces {passwordLine} in the base template, so the
        /// subclass decides the format of that line.
        /// </summary>
        protected abstract string GetPassword(string password);

        /// <summary>
        /// Null until Initialize succeeds; it is set only there.
        /// </summary>
        protected string RdpFileName { get; private set; }

        protected RDSConnectorBase(Guid userSessionId,
            IConnectorEventHandler connectorEventHandler, IConnectorFocusService connectorFocusService,
            ConnectorSettings connectorSettings, IConnectionSettings connectionSettings, ICredentials credentials,
            ILogger<RDSConnectorBase> logger, IProcessHelper processHelper,
            IResourceReader resourceReader, IFileHelper fileHelper)
            : base(userSessionId, connectorEventHandler, connectorFocusService,
                connectorSettings, connectionSettings, credentials, logger)
        {
            ProcessHelper = processHelper ?? throw new ArgumentNullException(nameof(processHelper));
            _resourceReader = resourceReader ?? throw new ArgumentNullException(nameof(resourceReader));
            _fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
        }

        /// <summary>
        /// Any exception while building or writing the file, including a missing template, is
        /// reported through OnConnectionFailed and returned as false instead of being thrown.
        /// </summary>
        protected override async Task<bool> Initialize()
        {
            try
            {
                RdpFileName = await CreateRdpFile();
                return true;
            }
            catch (Exception ex)
            {
                await OnConnectionFailed(TextResources.RdsConnector.ErrorCreatingRdpFile(ex.Message));
                return false;
            }
        }

        private async Task<string> CreateRdpFile()
        {
            var rdpContent = "";

            LogMessage(TextResources.RdsConnector.ObtainingTemplates(), LogLevel.Information);

            // This parameter is read with the indexer, not TryGetValue; if that read fails,
            // Initialize's catch handles it.
            var displayConfiguration = new DisplayConfiguration(ConnectionSettings.Parameters["displayConfiguration"]);

            // Exactly one screen template starts the file. Full screen needs no size; otherwise
            // the resolution template gets the width and height filled in.
            if (displayConfiguration.IsFullScreen)
            {
                var screenTemplate = await GetRDPFileTemplate("template-fullscreen");
                rdpContent += screenTemplate;
            }
            else
            {
                var screenTemplate = await GetRDPFileTemplate("template-resolution");
                rdpContent += screenTemplate.Replace("{display_hres}", displayConfiguration.DisplayHRes)
                    .Replace("{display_vres}", displayConfiguration.DisplayVRes);
            }

            var baseTemplate = await GetRDPFileTemplate("template-base");
            var passwordLine = GetPassword(Credentials.Password);
            // Placeholders take raw values. If a value such as Domain is null, string.Replace
            // removes the placeholder and the field is left empty.
            rdpContent += Environment.NewLine + baseTemplate.Replace("{server}", GetHost())
                                                            .Replace("{domain}", Credentials.Domain)
                                                            .Replace("{user}", Credentials.Username)
                                                            .Replace("{passwordLine}", passwordLine);

            var resource = GetConnectionParameter("resource");
            if (!string.IsNullOrEmpty(resource))
            {
                var rdsTemplate = await GetRDPFileTemplate("template-rds");
                // Spaces become underscores, so "Office Apps" is written as "Office_Apps".
                var resourceAlias = resource.Replace(" ", "_");
                rdpContent += Environment.NewLine + rdsTemplate.Replace("{server}", GetHost())
                                                               .Replace("{resource}", resourceAlias);
            }

            var gateway = GetConnectionParameter("gateway");
            if (!string.IsNullOrEmpty(gateway))
            {
                var gatewayTemplate = await GetRDPFileTemplate("template-gateway");
                rdpContent += Environment.NewLine + gatewayTemplate.Replace("{gateway}", gateway);
            }

            //Write file

            var rdpFileName = _fileHelper.GetTempFile("RDS", GenerateName());

            LogMessage(TextResources.RdsConnector.WritingToFile(rdpFileName), LogLevel.Information);

            // File.CreateText overwrites an existing file at this path. Disposing the writer
            // flushes the content before the path is returned.
            using (var writer = File.CreateText(rdpFileName))
            {
                await writer.WriteAsync(rdpContent);
            }

            LogMessage(TextResources.RdsConnector.FileCreated(rdpFileName), LogLevel.Information);

            return rdpFileName;
        }

        protected void EmitConnectionWindow(Launcher.OS.Interfaces.ConnectionWindow window)
        {
            if (window != null)
            {
                LogMessage(TextResources.CommonConnector.ConnectorWindowSize(window.WindowWidth, window.WindowHeight), LogLevel.Trace);
                OnConnectionWindowCreated(window);
            }
            else
            {
                LogMessage(TextResources.RdsConnector.ConnectionWindowCannotBeFound(), LogLevel.Warning);
            }
        }

        protected string GetHost() => ConnectionSettings.Target;

        /// <summary>
        /// Only a value that bool.TryParse reads as true turns this on. "True" or "true" gives
        /// true; "yes", "1" or a missing key give false.
        /// </summary>
        protected bool GetSuppressCertWarn()
        {
            var result = false;
            if (ConnectionSettings.Parameters.TryGetValue("suppressCertWarn", out var value))
            {
                result = bool.TryParse(value, out var parsed) && parsed;
            }

            return result;
        }

        /// <summary>
        /// Returns null when the key is absent, so callers test the result with
        /// string.IsNullOrEmpty.
        /// </summary>
        protected string GetConnectionParameter(string connectionParameterId)
        {
            ConnectionSettings.Parameters.TryGetValue(connectionParameterId, out var connectionParameterValue);

            return connectionParameterValue;
        }

        private async Task<string> GetRDPFileTemplate(string templateName)
        {
            // For example, "template-base" becomes "Connectors.RDS.template-base.rdp". The type
            // argument RDSWindowsConnector is the same for every template.
            var fullName = $"Connectors.RDS.{templateName}.rdp";

            try
            {
                return await _resourceReader.ReadResource<RDSWindowsConnector>(fullName);
            }
            catch (Exception)
            {
                LogMessage(TextResources.RdsConnector.CannotGetResource(fullName), LogLevel.Critical);
                // The failure is logged as critical and rethrown unchanged, so Initialize reports
                // it.
                throw;
            }
        }

        /// <summary>
        /// Joining the session id and the host, as in "&lt;session-guid&gt;-srv01.rdp", gives each
        /// session its own file.
        /// </summary>
        private string GenerateName() => $"{UserSessionId}-{GetHost()}.rdp";
    }
}
