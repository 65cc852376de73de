using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lookups in the object hierarchy and conversions of input positions. The Find methods search the
/// given object and all its descendants, inactive ones included, depth first, for an object of the
/// given name. When no object of that name exists, the direct lookup Transform.Find gives the
/// answer (for an object standing in for a missing asset that is a blank child).
/// </summary>
public static class CUnityUtils
{
	#region Hierarchy

	public static GameObject FindGameObject(this GameObject _Root, string _Name)
	{
		if (_Root == null)
		{
			return null;
		}
		Transform found = FindInHierarchy(_Root.transform, _Name, false);
		if (found == null)
		{
			found = _Root.transform.Find(_Name);
		}
		return found != null ? found.gameObject : null;
	}

	/// <summary>
	/// Like FindGameObject, but only objects active in the hierarchy count and the name is compared
	/// ignoring case.
	/// </summary>
	public static GameObject FindGameObjectRelaxedMustActive(this GameObject _Root, string _Name)
	{
		if (_Root == null || !_Root.activeInHierarchy)
		{
			return null;
		}
		Transform found = FindInHierarchy(_Root.transform, _Name, true);
		return found != null ? found.gameObject : null;
	}

	public static Transform FindTransform(this Transform _Root, string _Name)
	{
		GameObject go = FindGameObject(_Root != null ? _Root.gameObject : null, _Name);
		return go != null ? go.transform : null;
	}

	public static T FindScript<T>(this GameObject _Root, string _Name) where T : Component
	{
		GameObject go = FindGameObject(_Root, _Name);
		return go != null ? go.GetComponent<T>() : null;
	}

	/// <summary>
	/// With _bCheck set, a missing object or component fails an assert.
	/// </summary>
	public static T FindScript<T>(this GameObject _Root, string _Name, bool _bCheck) where T : Component
	{
		T script = FindScript<T>(_Root, _Name);
		CDralaviaDebug.Assert(!_bCheck || script != null, "GameObject '" + _Name + "' is missing or is missing a component of type " + typeof(T) + "!");
		return script;
	}

	/// <summary>
	/// All components T in the hierarchy, or only those on objects named _Name when it is given.
	/// </summary>
	public static List<T> FindScripts<T>(this GameObject _Root, string _Name = null) where T : Component
	{
		List<T> result = new List<T>();
		foreach (T script in _Root.GetComponentsInChildren<T>(true))
		{
			if (_Name == null || script.gameObject.name == _Name)
			{
				result.Add(script);
			}
		}
		return result;
	}

	public static T[] GetScripts<T>(this GameObject _Root) where T : Component
	{
		return _Root.GetComponentsInChildren<T>(true);
	}

	/// <summary>
	/// The first component T on the object or one of its parents.
	/// </summary>
	public static T FindScriptInParent<T>(this GameObject _Object) where T : Component
	{
		for (Transform t = _Object != null ? _Object.transform : null; t != null; t = t.parent)
		{
			T script = t.GetComponent<T>();
			if (script != null)
			{
				return script;
			}
		}
		return null;
	}

	public static void ForEachComponent<T>(this GameObject _Root, Action<T> _Action) where T : Component
	{
		foreach (T script in _Root.GetComponentsInChildren<T>(true))
		{
			_Action(script);
		}
	}

	public static void SetLayerRecursive(this GameObject _Root, int _Layer)
	{
		_Root.layer = _Layer;
		for (int i = 0; i < _Root.transform.childCount; ++i)
		{
			SetLayerRecursive(_Root.transform.GetChild(i).gameObject, _Layer);
		}
	}

	private static Transform FindInHierarchy(Transform _Root, string _Name, bool _bRelaxed)
	{
		if (_bRelaxed ? (_Root.gameObject.activeInHierarchy && string.Equals(_Root.name, _Name, StringComparison.OrdinalIgnoreCase)) : _Root.name == _Name)
		{
			return _Root;
		}
		for (int i = 0; i < _Root.childCount; ++i)
		{
			Transform found = FindInHierarchy(_Root.GetChild(i), _Name, _bRelaxed);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	#endregion

	#region Input and cameras

	public static Vector2 GetMousePosNormalized()
	{
		return new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height);
	}

	public static Vector2 GetTouchPosNormalized(int _Index)
	{
		Vector2 pos = CInputManager.Instance.GetTouch(_Index).position;
		return new Vector2(pos.x / Screen.width, pos.y / Screen.height);
	}

	public static Vector2 GetTouchDeltaNormalized(int _Index)
	{
		Vector2 delta = CInputManager.Instance.GetTouch(_Index).deltaPosition;
		return new Vector2(delta.x / Screen.width, delta.y / Screen.height);
	}

	/// <summary>
	/// The point under the mouse on the main camera's near plane.
	/// </summary>
	public static Vector3 GetMousePosInWorldspace()
	{
		return GetInputPosInWorldspace(Input.mousePosition);
	}

	public static Vector3 GetInputPosInWorldspace(Vector2 _ScreenPos)
	{
		return CCamera.MainCamera.ScreenToWorldPoint(new Vector3(_ScreenPos.x, _ScreenPos.y, 0.0f));
	}

	/// <summary>
	/// Clamps a screen position into the camera's pixel rectangle.
	/// </summary>
	public static Vector3 ClampCameraViewRect(Camera _Camera, Vector3 _ScreenPos)
	{
		Rect rect = _Camera.pixelRect;
		return new Vector3(Mathf.Clamp(_ScreenPos.x, rect.xMin, rect.xMax), Mathf.Clamp(_ScreenPos.y, rect.yMin, rect.yMax), _ScreenPos.z);
	}

	public static Vector2 InputPositionToCustomViewPortPosition(Vector3 _InputPosition, Camera _Camera)
	{
		return _Camera.ScreenToViewportPoint(_InputPosition);
	}

	public static Vector2 WorldspacePositionToCustomViewPortPosition(Vector3 _WorldPosition, Camera _Camera)
	{
		return _Camera.WorldToViewportPoint(_WorldPosition);
	}

	/// <summary>
	/// Whether the ray through the screen position hits the object's collider.
	/// </summary>
	public static bool HitTest(Transform _Object, Vector3 _ScreenPos, Camera _Camera)
	{
		Collider collider = _Object.GetComponent<Collider>();
		if (collider == null || _Camera == null)
		{
			return false;
		}
		RaycastHit hit;
		return collider.Raycast(_Camera.ScreenPointToRay(_ScreenPos), out hit, float.MaxValue);
	}

	/// <summary>
	/// The angle from _From to _To in degrees, positive counter-clockwise.
	/// </summary>
	public static float AngleSigned(Vector2 _From, Vector2 _To)
	{
		return Mathf.Atan2(_From.x * _To.y - _From.y * _To.x, _From.x * _To.x + _From.y * _To.y) * Mathf.Rad2Deg;
	}

	public static Camera CreateOrthoMainCamera(string _Name, float _OrthoSize, float _Depth)
	{
		GameObject go = new GameObject(_Name);
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = _OrthoSize;
		go.transform.position = new Vector3(0.0f, 0.0f, _Depth);
		return camera;
	}

	#endregion

	#region Misc

	/// <summary>
	/// The text shown for a secret input: one '*' per character.
	/// </summary>
	public static string GetVisibleInput(string _PlainText)
	{
		return new string('*', _PlainText != null ? _PlainText.Length : 0);
	}

	/// <summary>
	/// The longest time any particle system of the object runs: delay, duration and particle
	/// lifetime.
	/// </summary>
	public static float ParticleGetTotaLifeTime(GameObject _Object)
	{
		float lifeTime = 0.0f;
		foreach (ParticleSystem ps in _Object.GetComponentsInChildren<ParticleSystem>(true))
		{
			lifeTime = Mathf.Max(lifeTime, ps.startDelay + ps.duration + ps.startLifetime);
		}
		return lifeTime;
	}

	/// <summary>
	/// Stable sort in place; cheap for lists that are almost sorted.
	/// </summary>
	public static void InsertionSort<T>(IList<T> _List, Comparison<T> _Comparison)
	{
		for (int i = 1; i < _List.Count; ++i)
		{
			T item = _List[i];
			int j = i - 1;
			while (j >= 0 && _Comparison(_List[j], item) > 0)
			{
				_List[j + 1] = _List[j];
				--j;
			}
			_List[j + 1] = item;
		}
	}

	public static void ChangeSpriteSameCollection(tk2dBaseSprite _Sprite, string _SpriteName)
	{
		_Sprite.spriteId = _Sprite.collection.GetSpriteIdByName(_SpriteName);
	}

	public static void ApplicationQuit()
	{
		Application.Quit();
	}

	#endregion
}
