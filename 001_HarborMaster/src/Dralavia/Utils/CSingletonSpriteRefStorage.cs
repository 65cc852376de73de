/*
 * Base for singletons that load a prefab from PrefabPath and look up sprites by name in its
 * CSpriteRefStorage component.
 */
using System;
using UnityEngine;
namespace Dralavia.Utils
{
	public abstract class CSingletonSpriteRefStorage<T> : CSingleton<T> where T : class, new()
	{
		private CSpriteRefStorage m_refStorage;
		public abstract string PrefabPath
		{
			get;
		}
		/// <summary>
		/// PrefabPath is an override called from this base constructor, so it runs before the
		/// derived class's constructor body and must not depend on fields set there.
		/// </summary>
		public CSingletonSpriteRefStorage()
		{
			this.m_refStorage = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(this.PrefabPath))).GetComponent<CSpriteRefStorage>();
		}
		public CSpriteRefStorage RefStorage
		{
			get
			{
				return this.m_refStorage;
			}
		}
		public Sprite GetSpriteByName(string _name)
		{
			Sprite sprite = this.m_refStorage.GetSprite(_name);
			CDralaviaDebug.Assert(sprite != null, "Sprite with name " + _name + " is missing in " + this.PrefabPath);
			return sprite;
		}
		public Sprite TryGetSpriteByName(string _name)
		{
			Sprite sprite = this.m_refStorage.GetSprite(_name);
			if (sprite == null)
			{
				CDralaviaDebug.LogWarning("Sprite with name " + _name + " is missing in " + this.PrefabPath);
			}
			return sprite;
		}
	}
}
