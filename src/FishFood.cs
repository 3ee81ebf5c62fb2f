/// <summary>
/// Sold loose; carried to an aquarium it feeds the hungry fish there.
/// </summary>
public class FishFood : ProductItem
{
}
