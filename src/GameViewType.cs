/// <summary>
/// FirstPersonView is the third person view that follows the selected unit.
/// </summary>
public enum GameViewType
{
    TopDownView,
    FirstPersonView
}
