/*
 * Counts workers arriving at a shared step and, once the count equals maxReadyWorkers, hands every
 * registered worker with its completion callback to whoever subscribed to onExecute.
 */
using System.Collections.Generic;
using System;

public class MPIHandler //Basically an event to let fake-workers know they can now realize their process
{
	public int ReadyWorkers {
		get {
			return readyWorkers;
		}set {
			readyWorkers = value;
			// Only exact equality fires, so the handler runs once, when the last expected worker
			// is counted.
			if (maxReadyWorkers == readyWorkers) {
				Execute();
			}
		}
	}

	protected int readyWorkers;
	protected int maxReadyWorkers;

	public Action<MPIHandler, Dictionary<Worker, Action>> onExecute;

	protected Dictionary<Worker, Action> workersReady = new Dictionary<Worker, Action>(); 

	protected virtual void Execute()
	{
		onExecute?.Invoke(this, workersReady);
	}

	/// <summary>
	/// Registers the worker and counts it; a second registration of the same worker throws from
	/// Dictionary.Add.
	/// </summary>
	public void WorkerReady(Worker worker, Action onFinished)
	{
		workersReady.Add(worker, onFinished);
		ReadyWorkers++;
	}
}
