/*
 * A sellable product carrying a FishBehaviour, cached in Awake after the base setup, for aquariums
 * to drive.
 */
using UnityEngine;

[RequireComponent(typeof(FishBehaviour))]
public class FishItem : ProductItem
{
    private FishBehaviour _fishBehaviour;

    public FishBehaviour FishBehaviour => _fishBehaviour;

    protected override void Awake()
    {
        base.Awake();
        _fishBehaviour = GetComponent<FishBehaviour>();
    }
}
