/// <summary>
/// Turns an object's outline on or off while it is aimed at.
/// </summary>
public interface IHighlightable
{
    void SetHighlight(bool active);
}
