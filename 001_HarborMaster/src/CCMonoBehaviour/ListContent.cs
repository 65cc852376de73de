/*
 * Holds one list entry: a UI behaviour, its RectTransform and a width.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CCMonoBehaviour;
using Dralavia;

namespace CCMonoBehaviour {
	internal struct ListContent {
		public UIBehaviour Behaviour;
		public float Width;
		public RectTransform Transform;
	}
}
