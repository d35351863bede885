/*
 * Checks the NetScaler XML extensions on successful TextResponse values: login form fields, the
 * requirements path and the login result, including the defaults they fall back to.
 */
using Connectors.NetScaler.Helpers.Extensions;
using Connectors.NetScaler.Helpers.Values;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class NetScalerParsingTests
    {
        /// <summary>
        /// Every parsed response is marked successful, so these tests reach the XML parsing itself.
        /// </summary>
        private static TextResponse Xml(string text) => new TextResponse { Success = true, TextResult = text };

        [Fact]
        public void ReadsTheLoginFormsFieldsInAnyOrderWithTheDefaultPostBack()
        {
            // The Credential elements come in an order other than username, password, button, and
            // the ID and Type tags swap places in one of them. Fields are matched by Type, not by
            // position. The XML gives no post-back, so the authentication route falls back to the
            // default.
            var fields = Xml("<r><Credential><Type>password</Type><ID>pw</ID></Credential><Credential><ID>user</ID><Type>username</Type></Credential>" +
                             "<Credential><ID>btn</ID><Type>none</Type></Credential></r>").ParseLoginPageFields();

            Assert.Equal(("user", "pw", "btn", "/nf/auth/doAuthentication.do"), (fields.UsernameField, fields.PasswordField, fields.LoginButton, fields.AuthenticationRoute));
        }

        [Fact]
        public void TheRequirementsPathDefaultsWithoutExplicitForms()
        {
            // The only method listed has another name, so the default requirements path is
            // returned.
            Assert.Equal("/nf/auth/getAuthenticationRequirements.do", Xml("<m><method name=\"Other\" url=\"/y\"/></m>").ParseRequirementsPath());
        }

        [Fact]
        public void RefusesAMoreInfoLoginResultWithoutItsPostBack()
        {
            // A "more-info" result without a post-back route is treated as neither a success nor a
            // request for more information.
            var result = Xml("<r><Result>more-info</Result></r>").ParseLoginResult();
            Assert.Equal((false, false), (result.Success, result.MoreInfoNeeded));
        }
    }
}
