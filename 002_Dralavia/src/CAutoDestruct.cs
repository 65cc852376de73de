using UnityEngine;

/// <summary>
/// Automatically triggers destruction of the game-object, after the particle effect has finished
/// or the animation has stopped playing
/// </summary>
[System.Reflection.Obfuscation(Exclude = true)]
public class CAutoDestruct : MonoBehaviour
{	
	/// <summary>
	/// A value of 0 means the lifetime is taken from the particle systems in Awake.
	/// </summary>
	public float LifeTime;
	
	// objects to check for (need to be set per script)
	public tk2dAnimatedSprite[] spriteAnimations;
	public Animation[] Animations;
	// DONT FORGET, View status of game objects == ON!!

	void Awake() 
	{
		// Only an exact 0 triggers the lookup; a negative value means destroy as soon as nothing
		// plays.
		if(LifeTime == 0)
		{
			LifeTime = CUnityUtils.ParticleGetTotaLifeTime(gameObject);
		}
		
		// set animations if they havent been already
		if(spriteAnimations == null)
		{
			// Components are collected only when the arrays weren't set in the inspector.
			spriteAnimations = GetComponentsInChildren<tk2dAnimatedSprite>();
		}
		if(Animations == null)
		{
			Animations = GetComponentsInChildren<Animation>();
		}
	}
	
	void Update()
	{
		//lifetime still counting down
		if(LifeTime >= 0)
		{
			// Keeps counting down until the lifetime goes below zero; after that, the object waits
			// only for its animations to stop.
			LifeTime -= Time.deltaTime;
		}
		
		// is lifetime up and nothing playing
		if(LifeTime < 0 && !IsPlaying())
		{
			// destroy the game-object
			Destroy(gameObject);

		}
	}
	
	private bool IsPlaying()
	{
		bool lIsPlaying = false;
		
		// do any animations listed play
		if(spriteAnimations != null)
		{
			// An animation that loops forever keeps the object alive indefinitely.
			foreach(tk2dAnimatedSprite lAnimatedSprite in spriteAnimations)
			{
				if(lAnimatedSprite.Playing)
				{
					lIsPlaying = true;
				}
			}
		}
		
		if(Animations != null)
		{
			foreach(Animation lAnimation in Animations)
			{
				if(lAnimation.isPlaying)
				{
					lIsPlaying = true;
				}
			}
		}
		
		return lIsPlaying;
	}
}
