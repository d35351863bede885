/*
 * Drives StoreFront helpers directly: the DataParser reads auth headers, resource lists and launch
 * answers, the WebHelper posts requests, and the settings parser turns connection parameters into
 * StoreFrontSettings. The parser and the web helper share an ErrorHandler and take null loggers,
 * so only their results and exceptions are checked.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Settings;
using Connectors.StoreFront.Helpers;
using Connectors.StoreFront.Helpers.Settings;
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class StoreFrontParsingTests
    {
        private readonly DataParser _parser = new DataParser(new ErrorHandler(), NullLogger<DataParser>.Instance);

        [Fact]
        public void RefusesAnAuthHeaderThatIsNotACompleteCitrixAuth()
        {
            // The first header has the wrong scheme, and the second has the right scheme but only
            // a realm. Both must throw rather than yield a partial result.
            Assert.Throws<InvalidOperationException>(() => _parser.ParseAuthHeader("Bearer realm=\"x\""));
            Assert.Throws<InvalidOperationException>(() => _parser.ParseAuthHeader("CitrixAuth realm=\"x\""));
        }

        [Fact]
        public void ReadsTheResourcesWithTheirSessionTypeAndNumbersDuplicateTitles()
        {
            // The third resource has no launchica element.
            var resources = _parser.ParseResources("<resources><resource><id>1</id><title>Desk</title><launchica>http://l/1</launchica><resourcetype>Citrix.MPS.Desktop</resourcetype></resource>" +
                                                   "<resource><id>2</id><title>Desk</title><launchica>http://l/2</launchica><resourcetype>Citrix.MPS.App</resourcetype></resource>" +
                                                   "<resource><id>3</id><title>No launch</title></resource></resources>");

            // The resource without a launch URL is dropped, leaving two. The two identical titles
            // are numbered "(1)" and "(2)" in document order. Citrix.MPS.Desktop maps to
            // DesktopSession, and Citrix.MPS.App maps to CitrixPublishedApp.
            Assert.Equal(2, resources.Count);
            Assert.Equal(("Desk (1)", RemoteSessionTypes.DesktopSession), (resources[0].StoreWebTitle, resources[0].RemoteSessionType));
            Assert.Equal(("Desk (2)", RemoteSessionTypes.CitrixPublishedApp), (resources[1].StoreWebTitle, resources[1].RemoteSessionType));
        }

        [Theory]
        [InlineData("<launch xmlns=\"http://citrix.com/delivery-services/1-0/launch\" status=\"retry\"><result><retry><url>http://r</url><after>5</after></retry></result></launch>", ICAStatus.Retry, null, "http://r", 5)]
        [InlineData("<launch xmlns=\"http://citrix.com/delivery-services/1-0/launch\" status=\"failure\"/>", ICAStatus.Failure, null, null, 0)]
        public void ReadsARetryOrFailedLaunchAnswer(string xml, ICAStatus status, string ica, string retryUrl, int retryAfter)
        {
            // A retry answer yields its URL and wait with no ICA content. A bare failure answer
            // yields only its status, a null URL and a wait of 0.
            var launch = _parser.ParseICA(xml);
            Assert.Equal((status, ica, retryUrl, retryAfter), (launch.Status, launch.ICAContent, launch.RetryUrl, launch.RetryTimeout));
        }

        [Fact]
        public async Task APostThatGetsNoResponseRaisesTheWebError()
        {
            var webHelper = new WebHelper(new ErrorHandler(), NullLogger<WebHelper>.Instance, new WebRequestHelper());

            // Port 1 is closed and the timeout is 5000, so the post gets no response. The
            // WebException that surfaces names the URL it was sent to.
            var error = await Assert.ThrowsAsync<WebException>(() => webHelper.SendRequestPost("http://127.0.0.1:1/token", new byte[1], 5000));
            Assert.Contains("http://127.0.0.1:1/token", error.Message);
        }

        [Fact]
        public void ParsesTheConnectionSettingsIntoStoreFrontSettings()
        {
            var parameters = new Dictionary<string, string>
            {
                ["resource"] = "Desk", ["timeout"] = "30", ["user"] = "other", ["tls12"] = "", ["color"] = "24", ["displayConfiguration"] = "800x600"
            };
            // Traced through: timeout "30" becomes 30000. The "user" parameter replaces user1,
            // while the password and domain still come from the credentials. The "tls12" key
            // selects Tls12 even with an empty value. "color" reappears as "colourDepth", the only
            // entry left in ConnectorParameters. "800x600" splits at the x into horizontal and
            // vertical resolution.
            var settings = new StoreFrontSettingsParser().Parse(new Credentials("user1", "Passw0rd", "lab", "", new()), new ConnectionSettings(parameters, "http://sf/Citrix/Store"));

            Assert.Equal(("http://sf/Citrix/Store", "Desk", 30000, "other", "Passw0rd", "lab"), (settings.Url, settings.Resource, settings.Timeout, settings.User, settings.Password, settings.Domain));
            Assert.Equal(SecurityProtocolType.Tls12, settings.SecurityProtocolTypes);
            Assert.Equal(new Dictionary<string, string> { ["colourDepth"] = "24" }, settings.ConnectorParameters);
            Assert.Equal(("800", "600"), (settings.DisplayConfiguration.DisplayHRes, settings.DisplayConfiguration.DisplayVRes));
        }
    }
}
