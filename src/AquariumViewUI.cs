/*
 * Shows a panel listing the fish stored in an aquarium and lets the local player take one through
 * a server RPC. Initialize must run first: it wires the close button, hides the panel and enables
 * the input actions, whose SecondAction closes the panel while it is open. Open stores the
 * aquarium, player and camera, raises the camera's priority, builds one entry per stored fish and
 * puts the player in UI mode. Close undoes these steps and drops the references. Clicking an entry
 * calls TakeFish with that fish's list index.
 */
using System.Collections.Generic;
using Unity.Cinemachine;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UniRx;

public class AquariumViewUI : MonoBehaviour
{
    [SerializeField]
    private GameObject _container;

    [SerializeField]
    private Transform _fishListParent;

    [SerializeField]
    private FishEntryUI _fishEntryPrefab;

    [SerializeField]
    private Button _closeButton;

    private Aquarium _currentAquarium;
    private PlayerController _currentPlayer;
    private CinemachineCamera _aquariumCamera;
    private List<FishEntryUI> _fishEntries = new List<FishEntryUI>();
    private InputSystem_Actions _inputActions;
    private bool _isOpen;

    public bool IsOpen => _isOpen;

    public void Initialize()
    {
        _closeButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                Close();
            })
            .AddTo(this);

        _container.SetActive(false);

        _inputActions = new InputSystem_Actions();
        _inputActions.Player.Enable();
        _inputActions.Player.SecondAction.performed += _ =>
        {
            if (_isOpen)
            {
                Close();
            }
        };
    }

    public void Open(Aquarium aquarium, PlayerController player, CinemachineCamera aquariumCamera)
    {
        _currentAquarium = aquarium;
        _currentPlayer = player;
        _aquariumCamera = aquariumCamera;

        if (_aquariumCamera != null)
        {
            // Cinemachine makes the highest-priority camera live, so 20 here and 0 in Close switch
            // the view to and from this camera.
            _aquariumCamera.Priority = 20;
        }

        RefreshFishList();

        _container.SetActive(true);
        _currentPlayer.SetUIMode(true);
        _isOpen = true;
    }

    private void RefreshFishList()
    {
        // Old entries are destroyed before the rebuild, so reopening does not duplicate rows.
        foreach (FishEntryUI entry in _fishEntries)
        {
            Destroy(entry.gameObject);
        }

        _fishEntries.Clear();

        if (_currentAquarium == null)
        {
            return;
        }

        List<FishItem> storedFish = _currentAquarium.GetStoredFish();

        for (int i = 0; i < storedFish.Count; i++)
        {
            FishItem fish = storedFish[i];

            // Null slots get no row, but i still counts them, so each index matches the aquarium's
            // list. For [A, null, B], A sends 0 and B sends 2.
            if (fish == null)
            {
                continue;
            }

            // The copy gives each callback its own value. A C# for-loop variable is shared across
            // iterations, so without it every callback would see the final count.
            int index = i;
            FishEntryUI entry = Instantiate(_fishEntryPrefab, _fishListParent);
            entry.Setup(fish.ItemName, () => TakeFish(index));
            _fishEntries.Add(entry);
        }
    }

    private void TakeFish(int index)
    {
        if (_currentAquarium == null)
        {
            return;
        }

        NetworkObject playerObject = NetworkManager.Singleton.LocalClient.PlayerObject;
        ulong clientId = NetworkManager.Singleton.LocalClientId;
        ulong playerId = playerObject.NetworkObjectId;

        // Sends the local client id and the player object's network id. The panel closes right
        // away and is not rebuilt with the updated list.
        _currentAquarium.TakeFishServerRpc(index, clientId, playerId);
        Close();
    }

    public void Close()
    {
        // This guard lets the button and SecondAction both call Close safely.
        if (!_isOpen)
        {
            return;
        }

        _isOpen = false;

        if (_aquariumCamera != null)
        {
            _aquariumCamera.Priority = 0;
        }

        _container.SetActive(false);

        foreach (FishEntryUI entry in _fishEntries)
        {
            Destroy(entry.gameObject);
        }

        _fishEntries.Clear();

        _currentAquarium = null;
        _aquariumCamera = null;

        if (_currentPlayer != null)
        {
            _currentPlayer.SetUIMode(false);
            _currentPlayer = null;
        }
    }

    private void OnDestroy()
    {
        _inputActions?.Player.Disable();
        _inputActions?.Dispose();
    }
}
