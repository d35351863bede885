using System;
using System.Collections.Generic;
using System.Net;
using Connectors.Contracts;
using Connectors.StoreFront.Helpers;
using Connectors.StoreFront.Helpers.Settings;
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers;
using Launcher.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class StoreFrontParsingTests
    {
        private readonly DataParser _parser = new DataParser(new ErrorHandler(), NullLogger<DataParser>.Instance);

        [Fact]
        public void ReadsTheCitrixAuthHeaderAndRefusesAnyOther()
        {
            var header = _parser.ParseAuthHeader("CitrixAuth realm=\"Store\", reqtokentemplate=\"http://t\", locations=\"http://h/auth/token\", serviceroot-hint=\"http://h/Store/\"");

            Assert.Equal(("Store", "http://t", "http://h/auth/token", "http://h/Store/"), (header.Realm, header.ReqTokenTemplate, header.Location, header.ServiceRootHint));
            Assert.Throws<InvalidOperationException>(() => _parser.ParseAuthHeader("Bearer realm=\"x\""));
            Assert.Throws<InvalidOperationException>(() => _parser.ParseAuthHeader("CitrixAuth realm=\"x\""));
        }

        [Fact]
        public void ReadsTheLogonFormsStatePostBackAndKnownRequirements()
        {
            var form = _parser.ParseForms("<AuthenticateResponse xmlns=\"http://citrix.com/authentication/response/1\"><StateContext>s1</StateContext>" +
                                          "<AuthenticationRequirements><PostBack>/post</PostBack><Requirements>" +
                                          "<Requirement><Credential><ID>username</ID></Credential><Input><Text><InitialValue>u</InitialValue></Text></Input></Requirement>" +
                                          "<Requirement><Credential><ID>loginBtn</ID></Credential><Input><Button>Log On</Button></Input></Requirement>" +
                                          "<Requirement><Credential><ID>other</ID></Credential><Input><Text><InitialValue>o</InitialValue></Text></Input></Requirement>" +
                                          "</Requirements></AuthenticationRequirements></AuthenticateResponse>");

            Assert.Equal(new Dictionary<string, string> { ["StateContext"] = "s1", ["PostBack"] = "/post", ["username"] = "u", ["loginBtn"] = "Log On" }, form);
        }

        [Fact]
        public void ReadsTheResourcesWithTheirSessionTypeAndNumbersDuplicateTitles()
        {
            var resources = _parser.ParseResources("<resources><resource><id>1</id><title>Desk</title><launchica>http://l/1</launchica><resourcetype>Citrix.MPS.Desktop</resourcetype></resource>" +
                                                   "<resource><id>2</id><title>Desk</title><launchica>http://l/2</launchica><resourcetype>Citrix.MPS.App</resourcetype></resource>" +
                                                   "<resource><id>3</id><title>No launch</title></resource></resources>");

            Assert.Equal(2, resources.Count);
            Assert.Equal(("Desk (1)", RemoteSessionTypes.DesktopSession), (resources[0].StoreWebTitle, resources[0].RemoteSessionType));
            Assert.Equal(("Desk (2)", RemoteSessionTypes.CitrixPublishedApp), (resources[1].StoreWebTitle, resources[1].RemoteSessionType));
        }

        [Theory]
        [InlineData("<launch xmlns=\"http://citrix.com/delivery-services/1-0/launch\" status=\"success\"><result><ica>[WFClient]</ica></result></launch>", ICAStatus.Success, "[WFClient]", null, 0)]
        [InlineData("<launch xmlns=\"http://citrix.com/delivery-services/1-0/launch\" status=\"retry\"><result><retry><url>http://r</url><after>5</after></retry></result></launch>", ICAStatus.Retry, null, "http://r", 5)]
        [InlineData("<launch xmlns=\"http://citrix.com/delivery-services/1-0/launch\" status=\"failure\"/>", ICAStatus.Failure, null, null, 0)]
        public void ReadsTheLaunchAnswer(string xml, ICAStatus status, string ica, string retryUrl, int retryAfter)
        {
            var launch = _parser.ParseICA(xml);
            Assert.Equal((status, ica, retryUrl, retryAfter), (launch.Status, launch.ICAContent, launch.RetryUrl, launch.RetryTimeout));
        }

        [Fact]
        public void ReadsTheTokenAfterTheXmlDeclaration()
        {
            var token = _parser.ParseToken("<?xml version=\"1.0\"?><requesttokenresponse><for-service>Store</for-service><token>t1</token></requesttokenresponse>");

            Assert.Equal(("Store", "t1"), (token.Service, token.Token));
        }

        [Fact]
        public void ParsesTheConnectionSettingsIntoStoreFrontSettings()
        {
            var settings = new StoreFrontSettingsParser().Parse(LauncherServices.Account(), LauncherServices.Connection("http://sf/Citrix/Store",
                ("resource", "Desk"), ("timeout", "30"), ("user", "other"), ("tls12", ""), ("color", "24"), ("displayConfiguration", "800x600")));

            Assert.Equal(("http://sf/Citrix/Store", "Desk", 30000, "other", "Passw0rd", "lab"), (settings.Url, settings.Resource, settings.Timeout, settings.User, settings.Password, settings.Domain));
            Assert.Equal(SecurityProtocolType.Tls12, settings.SecurityProtocolTypes);
            Assert.Equal(new Dictionary<string, string> { ["colourDepth"] = "24" }, settings.ConnectorParameters);
            Assert.Equal(("800", "600"), (settings.DisplayConfiguration.DisplayHRes, settings.DisplayConfiguration.DisplayVRes));
        }
    }
}
