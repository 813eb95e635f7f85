/// <summary>
/// Marks a screen shown inside a DialogHost, which takes the screen's Text as its title. Nothing
/// calls through the interface, so it declares no members.
/// </summary>
public interface IDisplayText
{
}
