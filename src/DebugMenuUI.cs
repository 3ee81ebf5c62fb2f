/*
 * Debug panel opened and closed by the DebugMenu input action, with buttons that close it, skip an
 * hour, or make all fish hungry through server RPCs on the DayTimeManager. Initialize must run
 * before use: it creates and enables the input actions, subscribes to the button clicks and starts
 * the panel hidden. Opening frees and shows the cursor, and closing locks and hides it again.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DebugMenuUI : MonoBehaviour
{
    [SerializeField] private GameObject _container;
    [SerializeField] private Button _closeButton;
    [SerializeField] private Button _skipHourButton;
    [SerializeField] private Button _makeHungryButton;

    private DayTimeManager _dayTimeManager;
    private InputSystem_Actions _inputActions;

    public void Initialize(DayTimeManager dayTimeManager)
    {
        _dayTimeManager = dayTimeManager;

        _inputActions = new InputSystem_Actions();
        _inputActions.Player.Enable();

        // The lambda is never unsubscribed; disposing the actions in OnDestroy releases it.
        _inputActions.Player.DebugMenu.performed += _ => Toggle();

        // AddTo(this) disposes each click subscription when this GameObject is destroyed.
        _closeButton.OnClickAsObservable()
            .Subscribe(_ => Close())
            .AddTo(this);

        _skipHourButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                if (_dayTimeManager != null)
                    _dayTimeManager.SkipHourServerRpc();
            })
            .AddTo(this);

        _makeHungryButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                if (_dayTimeManager != null)
                    _dayTimeManager.MakeAllFishHungryServerRpc();
            })
            .AddTo(this);

        // The panel starts hidden, but the cursor state is left as it was until the first Open or
        // Close.
        _container.SetActive(false);
    }

    private void Toggle()
    {
        if (_container.activeSelf)
            Close();
        else
            Open();
    }

    private void Open()
    {
        _container.SetActive(true);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private void Close()
    {
        _container.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// Disables and disposes the actions created in Initialize; skipped if Initialize never ran.
    /// </summary>
    private void OnDestroy()
    {
        _inputActions?.Player.Disable();
        _inputActions?.Dispose();
    }
}
