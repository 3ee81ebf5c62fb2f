/*
 * Holds the interaction HUD state as reactive properties. Gameplay code writes through the Set
 * methods, and listeners such as InteractionUI subscribe to the read-only views to react to each
 * change.
 */
using UniRx;

public class InteractionState
{
    private ReactiveProperty<IInteractable> _currentInteractable = new ReactiveProperty<IInteractable>(null);
    private ReactiveProperty<float> _throwProgress = new ReactiveProperty<float>(0f);
    private ReactiveProperty<BlueprintItem> _heldBlueprint = new ReactiveProperty<BlueprintItem>(null);
    private ReactiveProperty<string> _secondActionText = new ReactiveProperty<string>("");

    /// <summary>
    /// The views are read-only so values change only through the Set methods. By default a
    /// ReactiveProperty skips notification when the new value equals the current one.
    /// </summary>
    public IReadOnlyReactiveProperty<IInteractable> CurrentInteractable => _currentInteractable;
    public IReadOnlyReactiveProperty<float> ThrowProgress => _throwProgress;
    public IReadOnlyReactiveProperty<BlueprintItem> HeldBlueprint => _heldBlueprint;
    public IReadOnlyReactiveProperty<string> SecondActionText => _secondActionText;

    public void SetInteractable(IInteractable interactable)
    {
        _currentInteractable.Value = interactable;
    }

    public void SetThrowProgress(float progress)
    {
        _throwProgress.Value = progress;
    }

    public void SetHeldBlueprint(BlueprintItem blueprint)
    {
        _heldBlueprint.Value = blueprint;
    }

    public void SetSecondActionText(string text)
    {
        _secondActionText.Value = text;
    }
}
