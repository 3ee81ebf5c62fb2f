using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Префаб строки списка рыбок в <see cref="AquariumViewUI"/>:
/// подпись с именем и кнопка «Усыпить и забрать».
/// </summary>
public class FishEntryUI : MonoBehaviour
{
    [SerializeField] private TMP_Text _nameText;
    [SerializeField] private Button _takeButton;

    private Action _onTake;

    public void Setup(string fishName, Action onTake)
    {
        _nameText.text = fishName;
        _onTake = onTake;

        // AddTo ties the subscription to this object's lifetime. The handler reads _onTake at
        // click time.
        _takeButton
            .OnClickAsObservable()
            .Subscribe(_ => _onTake?.Invoke())
            .AddTo(this);
    }
}
