/*
 * Lets menu buttons start a session through the injected NetworkManager: HostGame starts a host
 * and JoinGame a client, while Start does nothing.
 */
using UnityEngine;
using VContainer;
using VContainer.Unity;
using Unity.Netcode;

public class LobbyController : IStartable
{
    private readonly NetworkManager _networkManager;

    public LobbyController(NetworkManager networkManager)
    {
        _networkManager = networkManager;
    }

    public void Start()
    {
    }

    public void HostGame()
    {
        _networkManager.StartHost();
    }

    public void JoinGame()
    {
        _networkManager.StartClient();
    }
}
