using Connectors.NetScaler.Helpers.Extensions;
using Connectors.NetScaler.Helpers.Values;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class NetScalerParsingTests
    {
        private static TextResponse Xml(string text) => new TextResponse { Success = true, TextResult = text };

        [Fact]
        public void ReadsTheLoginFormsFieldsInAnyOrderWithTheDefaultPostBack()
        {
            var fields = Xml("<r><Credential><Type>password</Type><ID>pw</ID></Credential><Credential><ID>user</ID><Type>username</Type></Credential>" +
                             "<Credential><ID>btn</ID><Type>none</Type></Credential></r>").ParseLoginPageFields();

            Assert.Equal(("user", "pw", "btn", "/nf/auth/doAuthentication.do"), (fields.UsernameField, fields.PasswordField, fields.LoginButton, fields.AuthenticationRoute));
        }

        [Fact]
        public void ReadsTheRequirementsPathOfExplicitFormsOrItsDefault()
        {
            Assert.Equal("/x.do", Xml("<m><method name=\"ExplicitForms\" url=\"/x.do\"/></m>").ParseRequirementsPath());
            Assert.Equal("/nf/auth/getAuthenticationRequirements.do", Xml("<m><method name=\"Other\" url=\"/y\"/></m>").ParseRequirementsPath());
        }

        [Theory]
        [InlineData("<r><Result>success</Result></r>", true, false, "/cgi/setclient?wica", null)]
        [InlineData("<r><Result>more-info</Result><PostBack>/p</PostBack><Credential><ID>ica</ID></Credential></r>", true, true, "/p", "ica")]
        [InlineData("<r><Result>more-info</Result></r>", false, false, null, null)]
        [InlineData("<r><Result>fail</Result></r>", false, false, null, null)]
        public void ReadsTheLoginResult(string xml, bool success, bool moreInfo, string postBack, string credentialId)
        {
            var result = Xml(xml).ParseLoginResult();
            Assert.Equal((success, moreInfo, postBack, credentialId), (result.Success, result.MoreInfoNeeded, result.PostBackEndPoint, result.IcaCredentialId));
        }

        [Fact]
        public void ReadsTheResourcesAndTheirSessionType()
        {
            var resources = Xml("{\"resources\":[{\"name\":\"Desk\",\"isdesktop\":true},{\"name\":\"App\",\"launchurl\":\"a.ica\"}]}").ParseIcaResourcesResponse().Resources;

            Assert.Equal(global::Connectors.Contracts.RemoteSessionTypes.DesktopSession, resources[0].RemoteSessionType);
            Assert.Equal((global::Connectors.Contracts.RemoteSessionTypes.CitrixPublishedApp, "a.ica"), (resources[1].RemoteSessionType, resources[1].LaunchUrl));
        }
    }
}
