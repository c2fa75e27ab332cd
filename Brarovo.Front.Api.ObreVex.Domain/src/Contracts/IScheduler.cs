/*
 * Contract for running Action tasks at intervals in seconds once Start has been given a
 * cancellation source.
 */
using System;
using System.Threading;

namespace Brarovo.Front.Api.ObreVex.Domain.Contracts
{
    public interface IScheduler
    {
        // Запуститть
        void Start(CancellationTokenSource cancelTokenSource);
        // Добавить задачу (Action)
        void AddTasks(Action task, int intervalSecond, bool startOnRun = false);
    }
}
