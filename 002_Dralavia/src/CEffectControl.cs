/*
 * Plays copies of template effect objects: Start marks each template's particle systems to play on
 * awake and deactivates the template, and StartEffect clones a chosen template under the same
 * parent, gives the clone a CAutoDestruct timed to its longest particle run, then activates it.
 * ChildObject selects whether activation and the particle lookup cover the whole hierarchy or only
 * the root object.
 */
using UnityEngine;
using System.Reflection;

[Obfuscation( Exclude = true)]
[AddComponentMenu( "DRALAVIAEffects/EffectControl")]
public class CEffectControl : MonoBehaviour 
{
	public GameObject[]	EffectObjects;
	public bool			ChildObject			= false;
	
	protected virtual void	Start(){
		for ( int i = 0 ; i < EffectObjects.Length ; i++ )
		{
			ParticleSystem[] psys	= GetParticleSystem( EffectObjects[ i ]);
			if ( psys != null )
			{
				for ( int i1 = 0 ; i1 < psys.Length ; i1++ )
				{
					psys[ i1 ].playOnAwake	= true;
				}		
			}
			
			if ( ChildObject )
			{
				EffectObjects[ i ].SetActiveRecursively( false );
			}
			else
			{
				EffectObjects[ i ].active	= false;
			}
		}
	}
	
	public virtual void		StartEffect( int _idx ){
		if ( EffectObjects != null )
		{
			// Out-of-range indices are clamped: with three templates, 7 becomes 2 and -1 becomes
			// 0.
			if ( _idx >= EffectObjects.Length )
				_idx	= EffectObjects.Length -1;
			
			if ( _idx < 0 )
				_idx	= 0;
			
			GameObject	obj					= DuplicateEffect( EffectObjects[ _idx ] );
			SetGameObjectActive( obj , true );
		}
		
	}
	
	protected virtual GameObject	DuplicateEffect( GameObject _object ){
		GameObject	ret					= null;
		if ( EffectObjects != null )
		{
			ret								= (GameObject)Object.Instantiate( _object , _object.transform.position , _object.transform.rotation );
			// The clone stays inactive until StartEffect activates it, after it has been
			// reparented beside the template.
			SetGameObjectActive( ret , false );
			ret.transform.parent			= _object.transform.parent;
			
			float	lifeTime				= GetTotalifeTime( _object );
			if ( lifeTime >  0 )
			{
				CAutoDestruct	auto		= ret.AddComponent<CAutoDestruct>();
				auto.LifeTime				= lifeTime;
			}
		}
		
		return ret;
	}
	
	protected virtual void	SetGameObjectActive( GameObject _object, bool _value ){
		if ( ChildObject )
			_object.SetActiveRecursively( _value );
		else
			_object.active		= _value;
	}
	
	protected virtual ParticleSystem[]	GetParticleSystem( GameObject _object ){
		ParticleSystem[]	ret			= null;		
		if ( _object )
		{
			if ( ! ChildObject )
			{
				ret						= _object.GetComponents<ParticleSystem>();
			}
			else
			{
				// GetComponentsInChildren skips inactive objects, so the hierarchy is switched on
				// for the lookup and off again afterwards, leaving it inactive even if it started
				// active.
				_object.SetActiveRecursively( true );
				ParticleSystem	parent	= _object.GetComponent<ParticleSystem>();
				ParticleSystem[] children	= _object.GetComponentsInChildren<ParticleSystem>();
				
				int	num	= 0;
				if ( parent ) num	+= 1;
				if ( children != null ) num	+= children.Length;
	
				ret						= new ParticleSystem[ num ];
				int	idx					= 0;
				if ( parent )
				{
					ret[ 0 ]	= parent;
					idx	++;
				}
				
				for ( int i = 0 ; i < children.Length ; i++ )
				{
					ret[ idx ]	= children[ i ];
					idx	++;
				}
				_object.SetActiveRecursively( false );
			}
		}
		return ret;
	}
	
	protected virtual float	GetTotalifeTime( GameObject _object ){
		float			maxTime		= 0;
		float			time		= 0;
		ParticleSystem[] psys		= GetParticleSystem( _object );
		if ( psys != null )
		{
			for ( int i = 0 ; i < psys.Length ; i++ )
			{
				// An effect lasts until the latest emission end plus particle lifetime: duration 2
				// with start lifetime 1.5 gives 3.5, which beats 1 + 1; a result of zero means no
				// auto destruct is added.
				time				= psys[ i ].duration + psys[ i ].startLifetime;
				if ( time > maxTime )
				{
					maxTime			= time;
				}
			}
		}
		
		return maxTime;
	}
}
