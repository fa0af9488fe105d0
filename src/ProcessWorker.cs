/*
 * A Worker subtype with no members of its own.
 */
using UnityEngine;

public class ProcessWorker : Worker
{
}
