/*
 * When constructed, sets the inherited maxReadyWorkers to the controlboard's total worker count.
 */
using UnityEngine;

public class BroadcastHandler : MPIHandler
{
    public BroadcastHandler() : base()
    {
        maxReadyWorkers = Controlboard._instance.totalWorkers;
    }
}
