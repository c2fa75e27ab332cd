using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    /// <summary>
    /// Runs each task on its own background loop every intervalSecond seconds (and once at start when
    /// startOnRun), from Start until its token source is cancelled. A task added after Start starts at
    /// once; a task that throws is logged and runs again at its next turn.
    /// </summary>
    public class Scheduler : IScheduler
    {
        private readonly List<(Action Task, int IntervalSecond, bool StartOnRun)> tasks = new List<(Action, int, bool)>();
        private readonly Logger logger = LogManager.GetLogger(nameof(Scheduler));
        private CancellationToken? token;

        public void Start(CancellationTokenSource cancelTokenSource)
        {
            lock (tasks)
            {
                token = cancelTokenSource.Token;
                foreach (var task in tasks)
                {
                    Run(task.Task, task.IntervalSecond, task.StartOnRun, token.Value);
                }
            }
        }

        public void AddTasks(Action task, int intervalSecond, bool startOnRun = false)
        {
            lock (tasks)
            {
                tasks.Add((task, intervalSecond, startOnRun));
                if (token.HasValue)
                {
                    Run(task, intervalSecond, startOnRun, token.Value);
                }
            }
        }

        private void Run(Action task, int intervalSecond, bool startOnRun, CancellationToken cancellationToken)
        {
            Task.Run(() =>
            {
                var pause = startOnRun ? TimeSpan.Zero : TimeSpan.FromSeconds(intervalSecond);
                while (!cancellationToken.WaitHandle.WaitOne(pause))
                {
                    try
                    {
                        task();
                    }
                    catch (Exception e)
                    {
                        logger.Error($"Scheduled task failed: {e}");
                    }
                    pause = TimeSpan.FromSeconds(intervalSecond);
                }
            });
        }
    }
}
