using Dralavia.VSL;

/// <summary>
/// A contact holding a sprite id value as a property
/// </summary>
[ContactFactory("Image Contact")]
public class CImageContact : CGenericNodeContactValue<SpriteId>
{
}
