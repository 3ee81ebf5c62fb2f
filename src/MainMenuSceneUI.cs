/*
 * Runs the main menu. The start button locks both buttons and begins loading the game scene in the
 * background while a full-screen fade plays, and the scene activates only after the fade ends and
 * loading is ready. The social button opens a configured URL.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuSceneUI : MonoBehaviour
{
    [Header("Buttons")]
    [SerializeField] private Button _startGameButton;
    [SerializeField] private Button _socialButton;
    
    [SerializeField] private float _fadeDuration = 2f;

    [Header("Scene")]
    [SerializeField] private string _gameSceneName = "SampleScene";

    [Header("Fade")]
    [SerializeField] private CanvasGroup _fadeCanvasGroup;

    [Header("Social")]
    [SerializeField] private string _socialUrl;

    private bool _isLoading;

    private void Awake()
    { 
        if (_fadeCanvasGroup != null)
        {
            _fadeCanvasGroup.alpha = 0f;
            _fadeCanvasGroup.blocksRaycasts = false;
            _fadeCanvasGroup.interactable = false;
        }

        _startGameButton.OnClickAsObservable().Subscribe(_ => OnStartGameClicked()).AddTo(this);
        _socialButton.OnClickAsObservable().Subscribe(_ => OnSocialClicked()).AddTo(this);
    }

    private void OnStartGameClicked()
    {
        // _isLoading is never reset, so repeated clicks start only one load.
        if (_isLoading)
            return;

        _isLoading = true;
        _startGameButton.interactable = false;
        _socialButton.interactable = false;

        StartGameAsync(this.GetCancellationTokenOnDestroy()).Forget();
    }

    private async UniTaskVoid StartGameAsync(CancellationToken ct)
    {
        var loadOperation = SceneManager.LoadSceneAsync(_gameSceneName);
        // With activation held, Unity stops load progress at 0.9 until allowSceneActivation
        // becomes true, which is why the loop below waits for 0.9 rather than 1.
        loadOperation.allowSceneActivation = false;

        await FadeOutAsync(ct);

        while (loadOperation.progress < 0.9f)
            await UniTask.Yield(PlayerLoopTiming.Update, ct);

        loadOperation.allowSceneActivation = true;
    }

    private async UniTask FadeOutAsync(CancellationToken ct)
    {
        if (_fadeCanvasGroup == null)
        {
            // Without a fade group the code still waits the same unscaled time before activation.
            await UniTask.Delay(TimeSpan.FromSeconds(_fadeDuration), ignoreTimeScale: true,
                cancellationToken: ct);
            return;
        }

        // Blocking raycasts stops clicks on the menu underneath during the fade.
        _fadeCanvasGroup.blocksRaycasts = true;
        _fadeCanvasGroup.interactable = true;

        float elapsed = 0f;

        while (elapsed < _fadeDuration)
        {
            // Unscaled time keeps the fade running even at timeScale 0. With _fadeDuration 2,
            // alpha reaches 0.5 after one second.
            elapsed += Time.unscaledDeltaTime;
            _fadeCanvasGroup.alpha = Mathf.Clamp01(elapsed / _fadeDuration);

            await UniTask.Yield(PlayerLoopTiming.Update, ct);
        }

        _fadeCanvasGroup.alpha = 1f;
    }

    private void OnSocialClicked()
    {
        if (string.IsNullOrWhiteSpace(_socialUrl))
            return;

        Application.OpenURL(_socialUrl);
    }
}
