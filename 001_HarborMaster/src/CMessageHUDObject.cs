/*
 * Data for one HUD message: its style, text, optional images and sound, queuing type and display
 * time.
 */
using UnityEngine;

public class CMessageHUDObject  {
    public MessageHUDStyle Style;    
    public UnityEngine.Sprite Icon;
    public UnityEngine.Sprite AdditionalImage;
    public string Message;
    public string AudioName;
    public MessageHUDType Type          = MessageHUDType.QUEUED;
    public float DisplayTime          = 2.0f;
}
