/*
 * Gives a clipped list of GUI elements a component type of its own, adding no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CCMonoBehaviour
{
	[dralaviaCreateWrapper]
	public class CRShopList : CClippedList<CGuiElement>
	{
	}
}
