using UnityEngine;

/// <summary>
/// A scene's effects grouped by priority, so CSceneManager can lower the quality of the less
/// important ones first.
/// </summary>
public class CSceneControl : MonoBehaviour
{
	public GameObject[] LowPrioEffects;
	public GameObject[] NormalPrioEffects;
	public GameObject[] HighPrioEffects;
}
