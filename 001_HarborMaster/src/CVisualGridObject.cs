/*
 * Places an object on the terrain tile map by grid cell and manages its mirrored, or "flipped",
 * layout. Snapping sets GridPosition and the root position at the tile corner, and
 * AdjustCenterPosition then moves the flip object to the middle of the covered footprint. The
 * footprint uses Size, with x and y swapped while flipped. The Flipped setter toggles the
 * alternative visuals, moves the root so the footprint turns about its centre, mirrors the flip
 * object's z scale and turns the box collider to match.
 */
using UnityEngine;

public class CVisualGridObject : CVisual
{
	bool m_bFetchedColliderBox = false;
	
	[SerializeField]
	GameObject m_IsNotFlipVisObj = null;
	[SerializeField]
	GameObject m_IsFlippedVisObj = null;
	
	[SerializeField]
	protected GameObject m_FlipObject = null;

    /// <summary>
    /// Read by AdjustCenterPosition and SnapToGrid callers, so it must be updated before the
    /// re-snap in the Flipped setter.
    /// </summary>
    bool m_bFlipped = false;
	[SerializeField]
    bool m_bInvFlipRot = false;
	
	
	/// <summary>
	/// Collider size and centre cached on the first flip, so that unflipping can restore them.
	/// </summary>
	Vector3 m_InitialColBoxSize = Vector3.zero;
	Vector3 m_InitialColBoxCenter = Vector3.zero;
	
	
    protected SGridPos m_GridPosition = SGridPos.Invalid;
	
	[SerializeField]
	protected Vector2 m_Size = new Vector2(1, 1);
	
	public Vector2 Size
	{
		get
		{
			return m_Size;
		}
		// OnSizeChanged runs only when the value actually differs.
		set
		{
			bool _bChanged = false;
			if (m_Size != value)
			{
				_bChanged = true;
			}
			
			m_Size = value;
			
			if (_bChanged)
			{
				OnSizeChanged();
			}
		}
	}
	
	protected virtual void OnSizeChanged()
	{
		
	}
	
	public SGridPos GridPosition
	{
		get
		{
			return m_GridPosition;
		}
		set
		{
			m_GridPosition = value;
		}
	}
	
	
	public CEntityGridObject EntityGridObject
	{
		get
		{
			return m_Entity as CEntityGridObject;
		}
		set
		{
			m_Entity = value;
		}
	}
	
	public GameObject IsNotFlippedVisObject
	{
		get
		{
			return m_IsNotFlipVisObj;
		}
		set
		{
			m_IsNotFlipVisObj = value;
		}
	}
	
	public GameObject IsFlippedVisObject
	{
		get
		{
			return m_IsFlippedVisObj;
		}
		set
		{
			m_IsFlippedVisObj = value;
		}
	}
	
	/// <summary>
	/// Does nothing without a flip object or when the value is unchanged. The double toggle runs
	/// the Flipped setter twice and ends with the same flag.
	/// </summary>
	public bool InvFlipRot
	{
		get
		{
			return m_bInvFlipRot;
		}
		set
		{
			if (m_FlipObject == null)
			{
				return;
			}
			
			if (m_bInvFlipRot == value)
			{
				return;
			}
			m_bInvFlipRot = value;
			
			Flipped = !Flipped;
			Flipped = !Flipped;
		}
	}
	
	public bool Flipped
	{
		get
		{
			return m_bFlipped;
		}
		set
		{
			// Without a flip object the whole setter is ignored, including the visual toggles.
			if (m_FlipObject == null)
			{
				return;
			}
			
			if (IsNotFlippedVisObject != null)
			{
				IsNotFlippedVisObject.SetActive(!value);
			}
			if (IsFlippedVisObject != null)
			{
				IsFlippedVisObject.SetActive(value);
			}
			
			CEntityStationary _Stat = m_Entity as CEntityStationary;

			if (m_bFlipped != value)
			{
				// Only a collider on a child counts here; a collider on this object itself is
				// handled in the else branch.
				BoxCollider _box = GetComponentInChildren<BoxCollider>();
				if (_box == null || gameObject == _box.gameObject)
				{
					_box = null;
				}
				
				Vector3 deltaPos = FlipObjectPosition - transform.position;
				
				// The offset from the root to the footprint centre is mirrored across the diagonal
				// by swapping x and z with negation, which turns the footprint about its centre.
				Vector3 _newStatPos = new Vector3(-deltaPos.z, deltaPos.y, -deltaPos.x);
				
				// Uneven footprints such as 2x1 need one tile-delta correction, applied only when
				// leaving the flipped state (m_bFlipped still holds the old value).
				if ((int)Size.x % 2 != (int)Size.y % 2 && m_bFlipped)
				{
					_newStatPos += (CTerrain.TileMap.TileYDelta - CTerrain.TileMap.TileXDelta);
				}
				
				bool _bFlipVis = true;
				if (_Stat != null)
				{
					// A stationary entity already flipped to the target state keeps its place and
					// only re-snaps.
					_bFlipVis = _Stat.EntityFlipped != value;
				}
				
				m_bFlipped = value;

				if (_bFlipVis)
				{
					// The 0.1 offset moves the lookup point off the exact tile corner before
					// snapping.
					SnapToGrid(_newStatPos + FlipObjectPosition + new Vector3(0.1f, 0.0f, 0.1f));
				}
				else
				{
					SnapToGrid(transform.position + new Vector3(0.1f, 0.0f, 0.1f));
				}

				if (m_bFlipped)
				{
					m_FlipObject.transform.localScale = new Vector3(m_FlipObject.transform.localScale.x, m_FlipObject.transform.localScale.y, -Mathf.Abs(m_FlipObject.transform.localScale.z));
				}
				else
				{
					m_FlipObject.transform.localScale = new Vector3(m_FlipObject.transform.localScale.x, m_FlipObject.transform.localScale.y,  Mathf.Abs(m_FlipObject.transform.localScale.z));
				}
				
				if (_box != null)
				{
					if ( !m_bFetchedColliderBox)
					{
						m_bFetchedColliderBox = true;
						m_InitialColBoxCenter = _box.center;
						m_InitialColBoxSize = _box.size;
					}
					
					// The child box's pre-flip values are saved, then size x/z swapped and centre
					// mirrored like the position. Unflipping restores the saved values.
					if (m_bFlipped)
					{
						m_InitialColBoxCenter = _box.center;
						m_InitialColBoxSize = _box.size;
						_box.size = new Vector3(m_InitialColBoxSize.z, m_InitialColBoxSize.y, m_InitialColBoxSize.x);
						_box.center = new Vector3(-m_InitialColBoxCenter.z, m_InitialColBoxCenter.y, -m_InitialColBoxCenter.x);
						
						_box.gameObject.transform.localPosition = m_FlipObject.transform.localPosition;

					}
					else
					{
						_box.size = m_InitialColBoxSize;
						_box.gameObject.transform.localPosition = m_FlipObject.transform.localPosition;
						_box.center =  m_InitialColBoxCenter;
					}
				}
				else
				{
					BoxCollider _box2 = GetComponent<BoxCollider>();
					if (_box2 != null)
					{
						if ( !m_bFetchedColliderBox)
						{
							m_bFetchedColliderBox = true;
							m_InitialColBoxCenter = _box2.center;
							m_InitialColBoxSize = _box2.size;
						}
						
						
						if (m_bFlipped)
						{
							// A collider on the root only has its size swapped; its centre is left
							// as it is.
							_box2.size = new Vector3(m_InitialColBoxSize.z, m_InitialColBoxSize.y, m_InitialColBoxSize.x);
						}
						else
						{
							_box2.size = m_InitialColBoxSize;
						}
					}
				}
			}
		}
	}
	
	public Vector3 FlipObjectPosition
	{
		get
		{
			if (m_FlipObject == null)
			{
				return transform.position;
			}
			
			return m_FlipObject.transform.position;
		}
		set
		{
			if (m_FlipObject != null)
			{
				m_FlipObject.transform.position = value;
			}
		}
	}

	public void Flip()
	{
		Flipped = !Flipped;
	}
	

	public override void OnInit()
	{
		base.OnInit();

		int _x, _y;
		// Snapping happens only when the current position lies on the map; the centre is adjusted
		// in both cases.
		if (CTerrain.TileMap.GetTileAtPosition(transform.position, out _x, out _y))
		{
			SnapToGrid(transform.position);
		}
		AdjustCenterPosition();
	}
	
	public void UpdatePosition(Vector3 _position)
	{
		SnapToGrid(_position);
	}
    
	
	public virtual void SnapToGrid(Vector3 _objectWorldPosition)
	{		
		tk2dTileMap _TileMap = CTerrain.TileMap;
				
		int _x, _y;
		
		// Positions off the map are ignored, and GridPosition keeps its old value.
		if (_TileMap.GetTileAtPosition(_objectWorldPosition, out _x, out _y))
		{
			SnapToGrid(_TileMap, new SGridPos(_x, _y));
		}
	}

	public virtual void SnapToGrid(tk2dTileMap _tileMap, SGridPos _gridPos)
	{
		GridPosition = _gridPos;
		
		Vector3 tilePos = _tileMap.GetTilePosition(_gridPos.x, _gridPos.y);
		tilePos.y = 0;
		transform.position = tilePos;
		
		
		AdjustCenterPosition();
	}
	
	
	/// <summary>
	/// Places the flip object midway between the root (the origin tile position) and the
	/// bottom-right corner of the last covered tile. Example: Size 2x1 at (5,3) uses tile (6,3),
	/// and when flipped the size becomes 1x2, so tile (5,4) is used.
	/// </summary>
	public void AdjustCenterPosition()
	{		
		tk2dTileMap _TileMap = CTerrain.TileMap;
		Vector2 _size = Size;
		
		if (m_bFlipped)
		{
			_size.x = Size.y;
			_size.y = Size.x;
		}
		{
			Vector3 _RB = _TileMap.GetTileBottomRightPosition(GridPosition.x + (int)(_size.x - 1),  GridPosition.y + (int)(_size.y - 1));

			{
				Vector3 _pos = (transform.position + _RB)/2;
				_pos.y = 0;
				
				FlipObjectPosition = _pos;
			}
		}
	}
}
