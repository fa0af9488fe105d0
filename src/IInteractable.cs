/*
 * Contract for an interactable object: Interact takes a callback action, and the object can be
 * disposed.
 */
using System;

public interface IInteractable : IDisposable
{
    void Interact(Action onFinished);
}
