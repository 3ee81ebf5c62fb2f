/*
 * Wires the host and join buttons to the LobbyController supplied by Initialize. Pressing either
 * button hides the menu container, and the listeners are removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUI : MonoBehaviour
{
    [SerializeField] private Button _hostButton;
    [SerializeField] private Button _joinButton;
    [SerializeField] private GameObject _uiContainer;

    private LobbyController _lobbyController;

    public void Initialize(LobbyController lobbyController)
    {
        _lobbyController = lobbyController;
        
        _hostButton.onClick.AddListener(OnHostClicked);
        _joinButton.onClick.AddListener(OnJoinClicked);
    }

    private void OnHostClicked()
    {
        _lobbyController.HostGame();
        // The container is hidden straight after the start call, without checking its result.
        _uiContainer.SetActive(false);
    }

    private void OnJoinClicked()
    {
        _lobbyController.JoinGame();
        _uiContainer.SetActive(false);
    }

    private void OnDestroy()
    {
        _hostButton.onClick.RemoveAllListeners();
        _joinButton.onClick.RemoveAllListeners();
    }
}
