/*
 * Checks two launcher services in isolation: how ConnectorFocusServiceBase cycles focus over
 * connection windows, and how UserSessionQueue runs queued work. Focus is observed through a
 * subclass that records activations instead of focusing windows; the queue through a log of what
 * each work item did.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Launcher.OS.Interfaces;
using Launcher.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests.Presentation
{
    public class ServicesTests
    {
        [Fact]
        public void FocusRotatesOverTheOpenConnectionWindowsInOrder()
        {
            var focus = new RecordingFocusService();
            var (first, closed, third) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            focus.AddConnectorWindow(new ConnectionWindow { UserSessionId = first, IsOpened = true });
            focus.AddConnectorWindow(new ConnectionWindow { UserSessionId = closed, IsOpened = false });
            focus.AddConnectorWindow(new ConnectionWindow { UserSessionId = third, IsOpened = true });

            // Trace: first, then third (the closed window is skipped), then first again as it
            // wraps; after first is removed, the last switch lands on third.
            focus.SwitchFocus();
            focus.SwitchFocus();
            focus.SwitchFocus();
            focus.RemoveConnectorWindow(first);
            focus.SwitchFocus();

            Assert.Equal(new[] { first, third, first, third }, focus.Activated);
        }

        [Fact]
        public async Task TheQueueRunsItsWorkOneAtATimeAndGoesOnAfterAFailure()
        {
            var queue = new UserSessionQueue(NullLogger<UserSessionQueue>.Instance);
            var log = new ConcurrentQueue<string>();
            var done = new TaskCompletionSource<bool>();
            queue.Enqueue(async () =>
            {
                log.Enqueue("first started");
                await Task.Delay(200);
                log.Enqueue("first done");
            });
            // This work throws synchronously rather than returning a faulted task, and the queue
            // must still go on to the next item.
            queue.Enqueue(() => throw new InvalidOperationException());
            queue.Enqueue(() =>
            {
                log.Enqueue("third");
                done.SetResult(true);
                return Task.CompletedTask;
            });

            queue.Start();
            // The third item completes this source, so the wait ends only once it has run; 10
            // seconds bound a queue that stopped.
            await done.Task.WaitAsync(TimeSpan.FromSeconds(10));

            // "first done" before "third" shows the 200 ms first item finished before any later
            // item started.
            Assert.Equal(new[] { "first started", "first done", "third" }, log.ToArray());
        }

        private class RecordingFocusService : ConnectorFocusServiceBase
        {
            public List<Guid> Activated { get; } = new List<Guid>();

            /// <summary>
            /// Records the session instead of focusing a real window, so rotation order can be
            /// asserted.
            /// </summary>
            protected override void Activate(ConnectionWindow window) => Activated.Add(window.UserSessionId);
        }
    }
}
