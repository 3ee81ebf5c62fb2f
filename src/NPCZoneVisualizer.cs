/*
 * Marks an NPC zone with a toggleable marker object, hidden on Awake. Exposes the shelves and
 * aquariums linked to the zone and its own position as the observation point.
 */
using UnityEngine;

public class NPCZoneVisualizer : MonoBehaviour
{
    [SerializeField] private GameObject _zoneObject;
    [SerializeField] private DisplayShelf[] _linkedShelves;
    [SerializeField] private Aquarium[] _linkedAquariums;

    public DisplayShelf[] LinkedShelves => _linkedShelves;
    public Aquarium[] LinkedAquariums => _linkedAquariums;

    private void Awake()
    {
        ToggleVisibility(false);
    }

    public void ToggleVisibility(bool visible)
    {
        if (_zoneObject != null)
            _zoneObject.SetActive(visible);
    }

    public Vector3 GetObservationPoint()
    {
        return transform.position;
    }
}
