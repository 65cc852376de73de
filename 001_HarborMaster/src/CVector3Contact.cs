using UnityEngine;

/// <summary>
/// Node contact that carries a Vector3 value.
/// </summary>
[ContactFactory("Vector3 Contact")]
public class CVector3Contact : CGenericNodeContactValue<Vector3>
{
}
