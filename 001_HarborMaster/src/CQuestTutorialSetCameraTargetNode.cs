/*
 * On every Update, points the tutorial camera at the character with the given UID, optionally
 * falling back to any character that has a wish. The result may be null.
 */
using System;
using Dralavia.VSL;
using Dralavia.Xml;

[VSLNode("Set Camera Target Character", "Tutorial/")]
public class CQuestTutorialSetCameraTargetNode : CVSLNode
{
    [NodeInputContactField("Character UID")]
    private CIntContact m_CharacterUID;

    [NodeInputContactField("Select Random if missing")]
    private CBoolContact m_SelectRandom;

    public override void Update()
    {
        base.Update();

        CEntity character = CCharacterManager.Instance.GetCharacter(m_CharacterUID.Value);
        // The fallback is only used when the UID is not -1 and Select Random is connected and
        // true.
        if(character == null && m_CharacterUID.Value != -1 && m_SelectRandom != null && m_SelectRandom.Value)
        {
            character = CCharacterManager.Instance.GetCharacterWithWish();
        }
        CTutorialManager.Instance.CameraTarget = character;
    }

}
