using UnityEngine;
using System.Reflection;

/// <summary>
/// 로드된 별로 지워지지 않는 플래그.
/// 일부 핸드 메이드 단일 오브젝트들의 옛모습을 지키기 위해 사용.
/// </summary>
[AddComponentMenu("DRALAVIACore/CDontDestroyOnLoad")]
[Obfuscation( Exclude = true)]
public class CDontDestroyOnLoad : MonoBehaviour 
{
	/// <summary>
	/// Keeps only this component across scene loads; Unity applies DontDestroyOnLoad to the whole
	/// root GameObject it belongs to.
	/// </summary>
	public void Awake () 
	{
		DontDestroyOnLoad(this);
	}
}
