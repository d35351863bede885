/*
 * Checks that GetErrorMessageFromOutput looks for a known error code in its first argument before
 * its second, finds one inside a bracketed log line, and returns null when neither holds one.
 */
using Connectors.RDS.Linux;
using Launcher.Resources;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class LinuxErrorsHelperTests
    {
        [Fact]
        public void MapsTheClientsErrorCodeFromErrorOutputFirstThenStandardOutput()
        {
            Assert.Equal(TextResources.RdsConnector.WrongCredentials(),
                LinuxErrorsHelper.GetErrorMessageFromOutput("ERRCONNECT_LOGON_FAILURE", "ERRCONNECT_ACCOUNT_DISABLED"));
            Assert.Equal(TextResources.RdsConnector.AccountDisabled(),
                LinuxErrorsHelper.GetErrorMessageFromOutput("unrelated", "[ERROR] ERRCONNECT_ACCOUNT_DISABLED [0x00020012]"));
            Assert.Null(LinuxErrorsHelper.GetErrorMessageFromOutput("", "bye"));
        }
    }
}
