/*
 * Shows the in-game clock and day count from a DayTimeManager handed in through Initialize,
 * rewriting both labels every frame once that has been called.
 */
using UnityEngine;
using TMPro;

public class DayTimeUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _timeText;
    [SerializeField] private TextMeshProUGUI _dayText;

    private DayTimeManager _dayTimeManager;

    public void Initialize(DayTimeManager dayTimeManager)
    {
        _dayTimeManager = dayTimeManager;
    }

    private void Update()
    {
        if (_dayTimeManager == null)
            return;

        int hours = _dayTimeManager.CurrentHour;
        // Minutes come from the fractional hour, e.g. CurrentTimeInHours 14.75 with CurrentHour 14
        // gives 0.75 × 60 = 45, shown as "14:45".
        int minutes = Mathf.FloorToInt((_dayTimeManager.CurrentTimeInHours - hours) * 60);

        if (_timeText != null)
        {
            _timeText.text = $"{hours:D2}:{minutes:D2}";
        }

        if (_dayText != null)
        {
            _dayText.text = $"День {_dayTimeManager.CurrentDay}";
        }
    }
}
