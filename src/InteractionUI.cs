/*
 * Binds InteractionState to on-screen widgets: Initialize subscribes to the current interactable,
 * throw progress and secondary-action text, and each update method shows or hides its own widget.
 * Nothing updates until Initialize has run, since the subscriptions are created there.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;

public class InteractionUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _promptText;
    [SerializeField] private TextMeshProUGUI _secondActionText;
    [SerializeField] private GameObject _promptContainer;
    [SerializeField] private Image _throwProgressBar;
    [SerializeField] private GameObject _throwProgressContainer;

    private InteractionState _interactionState;

    public void Initialize(InteractionState interactionState)
    {
        _interactionState = interactionState;

        // A ReactiveProperty pushes its current value on subscribe, so the widgets sync at once.
        // AddTo ties each subscription's lifetime to this GameObject.
        _interactionState.CurrentInteractable
            .Subscribe(UpdatePrompt)
            .AddTo(this);

        _interactionState.ThrowProgress
            .Subscribe(UpdateThrowProgress)
            .AddTo(this);

        _interactionState.SecondActionText
            .Subscribe(UpdateSecondAction)
            .AddTo(this);
    }

    private void UpdatePrompt(IInteractable interactable)
    {
        if (interactable != null)
        {
            _promptContainer.SetActive(true);
            _promptText.text = $"[E] {interactable.GetInteractionText()}";
        }
        else
        {
            _promptContainer.SetActive(false);
        }
    }

    private void UpdateSecondAction(string text)
    {
        // The secondary label is optional, and without it text changes are ignored.
        if (_secondActionText == null) return;
        
        if (!string.IsNullOrEmpty(text))
        {
            _secondActionText.gameObject.SetActive(true);
            _secondActionText.text = $"[ПКМ] {text}";
        }
        else
        {
            _secondActionText.gameObject.SetActive(false);
        }
    }

    private void UpdateThrowProgress(float progress)
    {
        // Zero or a negative value hides the bar, while for example 0.4 shows it 40% filled.
        if (progress > 0)
        {
            _throwProgressContainer.SetActive(true);
            _throwProgressBar.fillAmount = progress;
        }
        else
        {
            _throwProgressContainer.SetActive(false);
        }
    }
}
