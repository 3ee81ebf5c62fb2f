/*
 * The server advances the clock in Update, by default one game hour per real minute, and clients
 * read the time and day through network variables. Crossing 24 hours wraps the time, counts a day
 * and makes every stored fish hungry.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// The store's clock; the server advances it, and every new day the aquarium fish get hungry.
/// </summary>
public class DayTimeManager : NetworkBehaviour
{
    [SerializeField] private float _hoursPerSecond = 1f / 60f;

    /// <summary>
    /// The clock starts at 8.0 hours on day 1.
    /// </summary>
    private NetworkVariable<float> _timeInHours = new NetworkVariable<float>(8f);
    private NetworkVariable<int> _day = new NetworkVariable<int>(1);

    public float CurrentTimeInHours => _timeInHours.Value;
    public int CurrentHour => Mathf.FloorToInt(_timeInHours.Value);
    public int CurrentDay => _day.Value;

    private void Update()
    {
        if (!IsServer || !IsSpawned) return;

        AdvanceTime(Time.deltaTime * _hoursPerSecond);
    }

    private void AdvanceTime(float hours)
    {
        float time = _timeInHours.Value + hours;
        // A loop handles a step that crosses midnight: 23.5 plus one hour gives 24.5, which
        // becomes 0.5 with the day increased once.
        while (time >= 24f)
        {
            time -= 24f;
            _day.Value++;
            StartNewDay();
        }

        _timeInHours.Value = time;
    }

    private void StartNewDay()
    {
        foreach (FishBehaviour fish in AllFish())
        {
            fish.ResetDay();
            fish.MakeHungry();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void SkipHourServerRpc()
    {
        AdvanceTime(1f);
    }

    [ServerRpc(RequireOwnership = false)]
    public void MakeAllFishHungryServerRpc()
    {
        foreach (FishBehaviour fish in AllFish())
        {
            fish.MakeHungry();
        }
    }

    private static IEnumerable<FishBehaviour> AllFish()
    {
        return FindObjectsByType<Aquarium>(FindObjectsSortMode.None)
            .SelectMany(aquarium => aquarium.GetStoredFish())
            .Select(fish => fish.FishBehaviour);
    }
}
