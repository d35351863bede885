using System;
using System.Threading;
using System.Threading.Tasks;
using Connectors.Custom;
using Launcher.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Launcher.Tests.Connectors
{
    public class CustomConnectorTests
    {
        private readonly RecordingEventHandler _events = new RecordingEventHandler();

        private Task Start(string commandLine) =>
            LauncherServices.Create(_events).GetRequiredService<ICustomConnectorFactory>()
                .Create(Guid.NewGuid(), LauncherServices.Connection("localhost", ("commandLine", commandLine), ("greeting", "hello")), LauncherServices.Account())
                .StartConnection();

        [Fact]
        public async Task RunsTheCommandLineAndEndsOnTheConfiguredExitCode()
        {
            await Start("/bin/sh -c \"test '{greeting} {username} {password}' = 'hello user1 Passw0rd' && exit 7\"");

            Assert.Equal("succeeded", _events.Next().Kind);
            Assert.Equal("ended", _events.Next().Kind);
        }

        [Fact]
        public async Task OtherExitCodesDoNotEndTheConnection()
        {
            await Start("/bin/sh -c \"exit 3\"");

            Assert.Equal("succeeded", _events.Next().Kind);
            Thread.Sleep(1000);
            Assert.Empty(_events.Events);
        }

        [Fact]
        public async Task FailsWhenTheProcessCannotBeStartedOrBuilt()
        {
            await Start("/no/such/program --flag");
            Assert.Contains("/no/such/program", _events.Next().Args.ExtraInformation);

            await Start("  ");
            Assert.Contains("cannot be built", _events.Next().Args.ExtraInformation);
        }
    }
}
