using UnityEngine;

namespace HarborMaster
{
	//============================================================
	/// <summary>
	/// This class is deprecated. Sucessor: CAchievementManager
	/// </summary>
	//============================================================
	public class CAchievementRegistryComponent : MonoBehaviour
	{ 
	}
}
