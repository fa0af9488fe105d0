/*
 * Turns a worker's MPI-named control into a simulated MPI operation. Workers running in separate
 * interpreter instances meet through static handlers: the first arrival creates or finds a
 * handler, a non-owning worker registers itself with its completion callback, and the owning
 * worker (root or sender) subscribes one of its Execute methods and raises the ready count. When
 * the count reaches the handler's limit, the owner's callback moves the items and clears or
 * removes the handler so the next call of that kind starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using System.Linq;


public class MPIInterpreter : Interpreter
{
	private Action onFinished;
	/// <summary>
	/// Static so that every interpreter instance joins the same pending handler; a null value means
	/// no operation of that kind is waiting.
	/// </summary>
	public static BroadcastHandler broadcastHandler = null;
	public static BroadcastHandler scatterHandler = null;
	public static GatherHandler gatherHandler = null;

	public static List<SendAndReceiveHandler> sendAndReceiveHandler = new List<SendAndReceiveHandler>();
	public static List<SendAndReceiveHandler> sendRecvHandler = new List<SendAndReceiveHandler>();

	/// <summary>
	/// Shared counter across all interpreters, raised once per MPI_Finalize call.
	/// </summary>
	public static int numberOfFinalizedWorkers = 0;

	public MPIInterpreter(Control control, Worker caller, Action onFinished) : base(caller, control)
	{
		this.onFinished = onFinished;

		// MPI_Init finishes at once and then falls through; the switch below has no case for it,
		// so nothing else runs.
		if (control.Name == "MPI_Init")
		{
			caller.mpiInitialized = true;

			onFinished?.Invoke();
		}

		// Any other MPI call before MPI_Init raises a runtime error and leaves onFinished
		// uninvoked.
		if (!caller.mpiInitialized)
		{
			ExceptionHandler._instance.RuntimeError("MPI not initialized!", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}

		// Names outside these cases do nothing here.
		switch(control.Name)
		{
			case "MPI_Bcast":
				EnterBroadcast();

				break;

			case "MPI_Send":
				EnterSend();

				break;

			case "MPI_Recv":
				EnterReceive();

				break;

			case "MPI_Scatter":
				EnterScatter();

				break;

			case "MPI_Comm_rank":
				caller.rankInitialized = true;
				
				onFinished?.Invoke();

				break;

			case "MPI_Gather":
				EnterGather();

				break;

			case "MPI_Finalize":
				numberOfFinalizedWorkers++;
				caller.mpiFinalized = true;
				onFinished?.Invoke();

				break;
			
			case "MPI_Sendrecv":
				EnterSendRecv();

				break;
		}
	}

	private void EnterSendRecv()
	{
		if (control.arguments.Count < 2) {
			ExceptionHandler._instance.RuntimeError("Control '" + control.Name + "' does not have 2 arguments", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}

		// Argument 0 is read as the receiver and argument 1 as the sender.
		int receiver = ConvertFromArgumentToInt(control.arguments[0]);
		int sender = ConvertFromArgumentToInt(control.arguments[1]);

		if (caller.PickedUpObject == null)
		{
			ExceptionHandler._instance.RuntimeError("Does not have an item picked up to send.", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}

		// Matches on swapped arguments: a first call with arguments (2, 3) is stored as receiver
		// 2, sender 3, and a later call with (3, 2) looks for receiver 2, sender 3 and finds it.
		SendAndReceiveHandler handler = sendRecvHandler.FirstOrDefault(x => x.receiver.Equals(sender) && x.sender.Equals(receiver));

		if (handler == null)
		{
			sendRecvHandler.Add(new SendAndReceiveHandler());

			handler = sendRecvHandler.Last();
			handler.receiver = receiver;
			handler.sender = sender;

			// Only the creator subscribes, so the transfer runs through the first arrival's
			// caller; with a limit of two, the partner's WorkerReady fires it.
			handler.onExecute += ExecuteSendRecv;

			handler.WorkerReady(caller, onFinished);
		}

		else
		{
			handler.WorkerReady(caller, onFinished);
		}
	}

	private void ExecuteSendRecv(MPIHandler handler, Dictionary<Worker, Action> workers)
	{
		caller.SendRecv(workers);

		// Removing the handler lets a later exchange with the same ranks create a fresh one.
		sendRecvHandler.Remove(handler as SendAndReceiveHandler);
	}

	private void EnterSend()
	{
		if (control.arguments.Count == 0) {
			ExceptionHandler._instance.RuntimeError("Control '" + control.Name + "' does not have any arguments", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}

		int receiver = ConvertFromArgumentToInt(control.arguments[0]);

		if (caller.PickedUpObject == null)
		{
			ExceptionHandler._instance.RuntimeError("Does not have an item picked up to send.", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}


		// Keyed by (receiver argument, own rank), the same key EnterReceive builds, so whichever
		// side arrives first creates the handler.
		SendAndReceiveHandler handler = sendAndReceiveHandler.FirstOrDefault(x => x.receiver.Equals(receiver) && x.sender.Equals(caller.rank));

		if (handler == null)
		{
			sendAndReceiveHandler.Add(new SendAndReceiveHandler());

			handler = sendAndReceiveHandler.Last();
			handler.receiver = receiver;
			handler.sender = caller.rank;
		}

		// The sender subscribes before counting itself, so if the receiver is already waiting, the
		// increment to two fires with the callback in place. The sender is counted but not
		// registered, so the workers passed to the callback hold only the receiver.
		handler.onExecute += ExecuteSendAndReceiveOwner;
		handler.ReadyWorkers++;
	}

	private void EnterReceive()
	{
		if (control.arguments.Count == 0) {
			ExceptionHandler._instance.RuntimeError("Control '" + control.Name + "' does not have any arguments", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}

		int sender = ConvertFromArgumentToInt(control.arguments[0]);

		// A receiver must have empty hands to take the incoming item.
		if (caller.PickedUpObject != null)
		{
			ExceptionHandler._instance.RuntimeError("Already has an item picked up.", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}

	
		SendAndReceiveHandler handler = sendAndReceiveHandler.FirstOrDefault(x => x.receiver.Equals(caller.rank) && x.sender.Equals(sender));

		if (handler == null)
		{
			sendAndReceiveHandler.Add(new SendAndReceiveHandler());

			handler = sendAndReceiveHandler.Last();
			handler.receiver = caller.rank;
			handler.sender = sender;
		}

		handler.WorkerReady(caller, onFinished);
	}

	private void EnterBroadcast()
	{
		if (control.arguments.Count == 0) {
			ExceptionHandler._instance.RuntimeError("Control '" + control.Name + "' does not have any arguments", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}

		// Created lazily by the first participant and reset to null by the root's callback after
		// the broadcast.
		if (broadcastHandler == null) {
			broadcastHandler = new BroadcastHandler();
		}

		int broadcastRank = ConvertFromArgumentToInt(control.arguments[0]);

		// The root must hold the item and only counts itself; every other rank must be
		// empty-handed and registers to receive.
		if (broadcastRank.Equals(caller.rank))
		{
			if (caller.PickedUpObject == null)
			{
				ExceptionHandler._instance.RuntimeError("Does not have an item picked up.", caller, ExceptionObject.ExceptionType.RuntimeError);
				return;
			}

			broadcastHandler.onExecute += ExecuteBroadcastOwner;

			broadcastHandler.ReadyWorkers++;
		}
		else
		{
			if (caller.PickedUpObject != null)
			{
				ExceptionHandler._instance.RuntimeError("Does have an item picked up.", caller, ExceptionObject.ExceptionType.RuntimeError);
				return;
			}

			broadcastHandler.WorkerReady(caller, onFinished);
		}
	}

	private void ExecuteBroadcastOwner(MPIHandler handler, Dictionary<Worker, Action> workers)
	{
		// Unsubscribing keeps this interpreter from running again on a handler that gets reused.
		handler.onExecute -= ExecuteBroadcastOwner;

		caller.Broadcast(workers, onFinished);

		broadcastHandler = null;
	}

	private void ExecuteScatterOwner(MPIHandler handler, Dictionary<Worker, Action> workers)
	{
		handler.onExecute -= ExecuteScatterOwner;

		caller.Scatter(workers, onFinished);

		scatterHandler = null;
	}

	private void ExecuteSendAndReceiveOwner(MPIHandler handler, Dictionary<Worker, Action> workers)
	{
		handler.onExecute -= ExecuteSendAndReceiveOwner;

		foreach (KeyValuePair<Worker, Action> worker in workers) 
		{

			// Each registered receiver gets the sender's item along with its own completion
			// callback, so its step finishes when the transfer does.
			worker.Key.TransferAndPickupItem(caller.PickedUpObject.gameObject, worker.Value, 1f, default(Vector3), false);

		}

		// The sender's own completion is passed here, so it finishes after its item is removed.
		caller.RemovePickedUpItem(true, onFinished);

		sendAndReceiveHandler.Remove(sendAndReceiveHandler.Find(x => x.Equals(handler)));
	}

	private void ExecuteGatherOwner(MPIHandler handler, Dictionary<Worker, Action> workers, string objectToReceive, string color)
	{
		(handler as GatherHandler).onExecute -= ExecuteGatherOwner;

		caller.Gather(workers, onFinished, objectToReceive, color);

		gatherHandler = null;
	}

	private void EnterScatter()
	{
		if (control.arguments.Count == 0) {
			ExceptionHandler._instance.RuntimeError("Control '" + control.Name + "' does not have any parameters", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}

		if (scatterHandler == null) {
			// Scatter reuses the broadcast handler type and keeps the same root and non-root
			// rules.
			scatterHandler = new BroadcastHandler();
		}

		int scatterRank = ConvertFromArgumentToInt(control.arguments[0]);

		if (scatterRank.Equals(caller.rank))
		{
			if (caller.PickedUpObject == null)
			{
				ExceptionHandler._instance.RuntimeError("Does not have an item picked up.", caller, ExceptionObject.ExceptionType.RuntimeError);
				return;
			}

			scatterHandler.onExecute += ExecuteScatterOwner;

			scatterHandler.ReadyWorkers++;
		}
		else
		{
			if (caller.PickedUpObject != null)
			{
				ExceptionHandler._instance.RuntimeError("Already has an object picked up.", caller, ExceptionObject.ExceptionType.RuntimeError);
				return;
			}

			scatterHandler.WorkerReady(caller, onFinished);
		}
	}

	private void EnterGather()
	{
		if (control.arguments.Count == 0) {
			ExceptionHandler._instance.RuntimeError("Control '" + control.Name + "' does not have any parameters", caller, ExceptionObject.ExceptionType.RuntimeError);
			return;
		}

		if (gatherHandler == null) {
			gatherHandler = new GatherHandler();
		}

		int gatherRank = ConvertFromArgumentToInt(control.arguments[0]);

		// The root must hold an object; each other rank must hold a chunk, which is any picked-up
		// object whose scale is not 1.
		if (gatherRank.Equals(caller.rank))
		{
			if (caller.PickedUpObject == null)
			{
				ExceptionHandler._instance.RuntimeError("Does not have an object picked up.", caller, ExceptionObject.ExceptionType.RuntimeError);
				return;
			}

			gatherHandler.onExecute += ExecuteGatherOwner;

			gatherHandler.ReadyWorkers++;
		}
		else
		{
			if (caller.PickedUpObject == null)
			{
				ExceptionHandler._instance.RuntimeError("Does not have an item picked up.", caller, ExceptionObject.ExceptionType.RuntimeError);
				return;
			}

			if (caller.PickedUpObject.scale == 1f)
			{
				ExceptionHandler._instance.RuntimeError("Must be a chunk of an object.", caller, ExceptionObject.ExceptionType.RuntimeError);
				return;
			}

			if (gatherHandler.objectToReceive == null)
			{
				// The first contributor fixes the expected object: the part of its name before the
				// first space (e.g. "Box 2" gives "Box"), its color and its scale.
				gatherHandler.objectToReceive = Tuple.Create(caller.PickedUpObject.Name.Split(' ')[0], caller.PickedUpObject.color);
				gatherHandler.scale = caller.PickedUpObject.scale;
			}
			else
			{
				bool allSame = true;

				if (!gatherHandler.objectToReceive.Item1.Equals(caller.PickedUpObject.Name.Split(' ')[0]))
					allSame = false;

				if (!gatherHandler.objectToReceive.Item2.Equals(caller.PickedUpObject.color))
					allSame = false;

				if (!gatherHandler.scale.Equals(caller.PickedUpObject.scale))
					allSame = false;

				// A contributor whose name prefix, color or scale differs from the first one is
				// rejected and not registered.
				if (!allSame)
				{
					ExceptionHandler._instance.RuntimeError("All workers must have same object.", caller, ExceptionObject.ExceptionType.RuntimeError);
					return;
				}
			}

			gatherHandler.WorkerReady(caller, onFinished);
		}
	}
}
