/*
 * Gather-type MPI handler whose ready-worker limit is the control board's total worker count; on
 * execute it hands itself, the ready workers and both parts of objectToReceive to onExecute.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GatherHandler : MPIHandler
{
    public Tuple<string, string> objectToReceive;
    public float scale = .25f;

    public Action<MPIHandler, Dictionary<Worker, Action>, string, string> onExecute;

    public GatherHandler()
    {
        maxReadyWorkers = Controlboard._instance.totalWorkers;
    }

    protected override void Execute()
    {
        onExecute?.Invoke(this, workersReady, objectToReceive.Item1, objectToReceive.Item2);
    }
}
