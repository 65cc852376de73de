using UnityEngine;

/// <summary>
/// Node contact that carries a Vector2 value.
/// </summary>
[ContactFactory("Vector2 Contact")]
public class CVector2Contact : CGenericNodeContactValue<Vector2>
{
}
