/// <summary>
/// Names of UI event flag sets used when wiring buttons to a screen.
/// </summary>
public static class CUGuiInput
{
    public static class EUGuiEvents
    {
        /// <summary>
        /// The pointer-down event (a button that reacts while held, e.g. a scroll arrow).
        /// </summary>
        public const global::EUGuiEvents ENGUI_BUTTON_DOWN = global::EUGuiEvents.Down;
    }
}
