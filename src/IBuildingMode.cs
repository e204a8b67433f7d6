/// <summary>
/// Contract for a building-mode state: it can be entered, with a bool result, and exited, and it is
/// fed clicks, hover and unhover changes, and update ticks.
/// </summary>
public interface IBuildingMode
{
    bool Enter();
    void Exit();
    void HandleClick(ObjectActions actions, PlaceableObject placeableObject);
    void HandleHover(ObjectActions actions);
    void HandleUnhover(ObjectActions actions);
    void HandleUpdate();
}
