using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Connectors.Contracts;
using Connectors.Contracts.Connector;

namespace Launcher.Tests.Support
{
    /// <summary>Records what a connector reports, in order.</summary>
    public class RecordingEventHandler : IConnectorEventHandler
    {
        public BlockingCollection<(string Kind, ConnectionEventArgs Args)> Events { get; } = new BlockingCollection<(string, ConnectionEventArgs)>();

        public Task HandleConnectionSucceeded(ConnectionEventArgs e) => Add("succeeded", e);
        public Task HandleConnectionFailed(ConnectionEventArgs e) => Add("failed", e);
        public Task HandleConnectionEnded(ConnectionEventArgs e) => Add("ended", e);
        public Task HandleRemoteSessionTypeDetected(ConnectionEventArgs e) => Add("type", e);

        /// <summary>The next event, or a timeout failure after <paramref name="seconds"/>.</summary>
        public (string Kind, ConnectionEventArgs Args) Next(int seconds = 30)
        {
            if (!Events.TryTake(out var next, TimeSpan.FromSeconds(seconds)))
            {
                throw new TimeoutException("No connector event");
            }

            return next;
        }

        private Task Add(string kind, ConnectionEventArgs e)
        {
            Events.Add((kind, e));
            return Task.CompletedTask;
        }
    }
}
