/*
 * An entry point that starts the injected NetworkManager as host when the container calls Start.
 */
using Unity.Netcode;
using VContainer;
using VContainer.Unity;

public class NetworkBootstrap : IStartable
{
    private readonly NetworkManager _networkManager;

    public NetworkBootstrap(NetworkManager networkManager)
    {
        _networkManager = networkManager;
    }

    public void Start()
    {
        _networkManager.StartHost();
    }
}
