/// <summary>
/// Buttons of the radial building menu, in the order they fill its slots. The menu looks each one
/// up as "btn_" + name; MOVE is the first real button and NUM_BUTTONS sizes the visibility array.
/// </summary>
public enum EBuildingRadialButton
{
    UNDEFINED = -1,
    MOVE = 0,
    INFO,
    SHOP,
    HORSEBUY,
    HORSEMOVE,
    TRAINING,
    PERSONAL,
    RECEPTION,
    NUM_BUTTONS
}
