/*
 * Aimable object: an empty text hides it; Interact receives the acting player.
 */
using Unity.Netcode;

public interface IInteractable
{
    string GetInteractionText();
    void Interact(NetworkObject interactor);
}
