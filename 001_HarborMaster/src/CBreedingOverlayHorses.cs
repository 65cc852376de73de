/*
 * Pairs a horse entity with its overlay visual. DestroyOverlay destroys the overlay, can set
 * WishProducerAllowed back to true, and clears both references; CopyFrom then takes the other
 * pair's references, so both pairs share the same objects.
 */
using UnityEngine;

public class CBreedingOverlayHorses
{
	public CEntityHorse HorseEntity = null;
	public CVisualCharacter HorseOverlay = null;

	public CBreedingOverlayHorses()
	{

	}

	public void SetToNull()
	{
		CDralaviaDebug.LogError("Clear HorseEntity");
		HorseEntity = null;
		HorseOverlay = null;
	}
	public void DestroyOverlay( bool bRestoreWishProducer )
	{
		if( HorseOverlay != null)
			GameObject.DestroyImmediate (HorseOverlay.gameObject);
		if( HorseEntity != null)
		{
			if( bRestoreWishProducer)
			{
				HorseEntity.WishProducerAllowed = true;
			}
		}
		SetToNull();
	}


	public void CopyFrom( CBreedingOverlayHorses _other, bool _bDestroyBeforeCopy)
	{
		if( _bDestroyBeforeCopy)
		{
			DestroyOverlay(true);
		}

		SetToNull();
		if( _other != null)
		{
			HorseEntity = _other.HorseEntity;
			HorseOverlay = _other.HorseOverlay;
		}



	}
}
