/*
 * Registers the scene's components and services with VContainer, picks the entry point by whether
 * a main menu is assigned, and hands the built objects to the UI once the container exists.
 */
using Unity.Netcode;
using UnityEngine;
using VContainer;
using VContainer.Unity;

/// <summary>
/// The game scene's composition root. With a lobby menu the menu starts the network; without one
/// the scene hosts at once.
/// </summary>
public class GameLifetimeScope : LifetimeScope
{
    [SerializeField] private NetworkManager _networkManager;
    [SerializeField] private StoreEconomy _storeEconomy;
    [SerializeField] private DayTimeManager _dayTimeManager;
    [SerializeField] private CheckoutCounter _checkoutCounter;
    [SerializeField] private NavMeshManager _navMeshManager;
    [SerializeField] private ShelfPricingUI _shelfPricingUI;
    [SerializeField] private AquariumViewUI _aquariumViewUI;

    [Header("UI")]
    [SerializeField] private MainMenuUI _mainMenuUI;
    [SerializeField] private InteractionUI _interactionUI;
    [SerializeField] private EconomyUI _economyUI;
    [SerializeField] private DayTimeUI _dayTimeUI;
    [SerializeField] private DebugMenuUI _debugMenuUI;

    protected override void Configure(IContainerBuilder builder)
    {
        builder.RegisterComponent(_networkManager);
        builder.RegisterComponent(_storeEconomy);
        builder.RegisterComponent(_dayTimeManager);
        builder.RegisterComponent(_checkoutCounter);
        builder.RegisterComponent(_navMeshManager);
        builder.RegisterComponent(_shelfPricingUI);
        builder.RegisterComponent(_aquariumViewUI);
        // Singletons within this scope, so the UI and every injected PlayerInteractor share one
        // InteractionState.
        builder.Register<InteractionState>(Lifetime.Singleton);
        builder.Register<NetworkSpawner>(Lifetime.Singleton).As<INetworkSpawner>();

        // Without a main menu the scene gets NetworkBootstrap as its entry point instead.
        if (_mainMenuUI != null)
        {
            builder.RegisterEntryPoint<LobbyController>();
        }
        else
        {
            builder.RegisterEntryPoint<NetworkBootstrap>();
        }

        // The callback runs once the container is built, so the entry point and InteractionState
        // can be resolved here.
        builder.RegisterBuildCallback(container =>
        {
            // Checked again because LobbyController is only registered when the menu exists.
            if (_mainMenuUI != null)
            {
                _mainMenuUI.Initialize(container.Resolve<LobbyController>());
            }

            _interactionUI.Initialize(container.Resolve<InteractionState>());
            _economyUI.Initialize(_storeEconomy);
            _dayTimeUI.Initialize(_dayTimeManager);
            _debugMenuUI.Initialize(_dayTimeManager);
            _aquariumViewUI.Initialize();
        });
    }
}
