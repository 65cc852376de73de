/*
 * Abstract base for special characters; it adds nothing to the core character.
 */
using Dralavia;

[System.Reflection.Obfuscation(Exclude = true)]
public abstract class CEntityCharacterSpecial : CEntityCharacterCore
{
    protected CEntityCharacterSpecial()
        : base()
    {
        
    }
}
