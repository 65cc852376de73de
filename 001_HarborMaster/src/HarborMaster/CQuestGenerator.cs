/*
 * MonoBehaviour with an empty constructor and no other members.
 */
using UnityEngine;

namespace HarborMaster
{
	public class CQuestGenerator : MonoBehaviour
	{
		public CQuestGenerator()
		{
		}
	}

}
