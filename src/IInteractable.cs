using System;

public interface IInteractable
{
    void Interact(Action onFinished);
}
