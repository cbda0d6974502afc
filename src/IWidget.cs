/// <summary>
/// Marks a handler that Widget.Create can make from its prefab.
/// </summary>
public interface IWidget
{
}
