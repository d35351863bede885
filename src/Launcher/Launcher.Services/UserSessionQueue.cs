/*
 * Runs asynchronous work one item at a time. Enqueue writes delegates into an unbounded channel,
 * and after Start a single background loop reads and awaits them in arrival order, logging any
 * exception so that later items still run. Work enqueued before Start waits in the channel until
 * the loop begins.
 */
using System;
using System.Threading.Channels;
using System.Threading.Tasks;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Launcher.Services
{
    /// <summary>Runs the enqueued work one at a time in the background once started.</summary>
    public class UserSessionQueue : IUserSessionQueue
    {
        private readonly Channel<Func<Task>> _work = Channel.CreateUnbounded<Func<Task>>();
        private readonly ILogger<UserSessionQueue> _logger;

        public UserSessionQueue(ILogger<UserSessionQueue> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void Enqueue(Func<Task> work)
        {
            _work.Writer.TryWrite(work ?? throw new ArgumentNullException(nameof(work)));
        }

        public void Start()
        {
            // Each call starts another reader loop, so items run strictly one at a time only while
            // Start is called once.
            Task.Run(RunAsync);
        }

        private async Task RunAsync()
        {
            await foreach (var work in _work.Reader.ReadAllAsync())
            {
                try
                {
                    await work();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, TextResources.Launcher.QueuedWorkFailed(ex.Message));
                }
            }
        }
    }
}
