/*
 * Petting the cat sends a request to the server, which relays it to every client so all players
 * see the pet animation and feedback.
 */
using MoreMountains.Feedbacks;
using Unity.Netcode;
using UnityEngine;

public class Cat : NetworkBehaviour, IInteractable
{
    [SerializeField] private Animator _animator;
    [SerializeField] private string _petAnimation;

    [Header("Feedbacks")]
    [SerializeField] protected MMF_Player _petFeedback;

    public string GetInteractionText()
    {
        return "Погладить котика";
    }

    public void Interact(NetworkObject interactor)
    {
        PlayPetAnimationServerRpc();
    }

    /// <summary>
    /// Ownership is not required, so any client can start the petting, not only the cat's owner.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void PlayPetAnimationServerRpc()
    {
        PlayPetAnimationClientRpc();
    }

    [ClientRpc]
    private void PlayPetAnimationClientRpc()
    {
        // Without an animator or trigger name, only the feedback plays.
        if (_animator != null && !string.IsNullOrEmpty(_petAnimation))
        {
            _animator.SetTrigger(_petAnimation);
        }
        
        _petFeedback?.PlayFeedbacks();
    }
}
