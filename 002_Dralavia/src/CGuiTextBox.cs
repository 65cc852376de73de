/*
 * GUI element that shows text through a tk2dTextMesh, taking its text from a CGuiTextComponent
 * when one is present. Start finds or adds both components on the GameObject, links the text
 * component back to this box, copies its text into the mesh and aligns the mesh anchor; m_bStarted
 * makes later calls return at once. The Text setter calls Start first, so text can be set before
 * Unity starts the object. Mesh changes are followed by Commit so they take effect.
 */
using UnityEngine;

[ExecuteInEditMode] 
public class CGuiTextBox : CGuiElement
{
	public tk2dTextMesh m_TextMesh;
	public CGuiTextComponent m_TextComponent;

	bool m_bStarted = false;

	public virtual Vector3 Scale
	{
		get
		{
			if(m_TextMesh != null)
				return m_TextMesh.scale;
			
			return Vector3.zero;		
		}
		set
		{
			if(m_TextMesh != null)
			{
				m_TextMesh.scale = value;
				m_TextMesh.Commit();
			}
		}
	}
	
	public Color Color
	{
		get
		{
			if(m_TextMesh != null)
				return m_TextMesh.color;
			
			// Magenta when no mesh exists, whereas Scale falls back to Vector3.zero.
			return Color.magenta;		
		}
		set
		{
			if(m_TextMesh != null)
			{
				m_TextMesh.color = value;
				m_TextMesh.Commit();
			}
		}
	}
	
	public override string Text
	{
		get
		{
			if(m_TextComponent != null)
				return m_TextComponent.Text;
			else if(m_TextMesh != null)
				return m_TextMesh.text;
				
			// Null only when neither component is set.
			return null;		
		}
		set
		{
            // Makes sure both components exist, since the setter can run before Unity calls Start.
            Start();
            
            if(m_TextComponent != null)
			{
				m_TextComponent.Text = value;
			}
			else if(m_TextMesh != null)
			{
				m_TextMesh.text = value;
				m_TextMesh.Commit();
			}
		}
	}
		
	public override int LocaId
	{
		get
		{
			// Unity's object-to-bool conversion also treats a destroyed component as missing.
			if(m_TextComponent)
				return m_TextComponent.LocaId;
			
			return 0;		
		}
		set
		{
			if(m_TextComponent)
			{
				m_TextComponent.LocaId = value;
			}
		}
	}
	
	public override void Start()
	{
		if(m_bStarted)
			return;
            
		// add text mesh component
		m_TextMesh = gameObject.GetComponent<tk2dTextMesh>();
		
		if(m_TextMesh == null)
		{
			m_TextMesh = gameObject.AddComponent<tk2dTextMesh>();
		}
		m_TextMesh.AnchorOffset = GetRelativeAnchor();
		m_TextMesh.TextArea = Size;
		
		// add text component
		m_TextComponent = gameObject.GetComponent<CGuiTextComponent>();
		
		if(m_TextComponent == null)
		{
			m_TextComponent = gameObject.AddComponent<CGuiTextComponent>();
		}
		
		//Tell the component who its parent is!
		m_TextComponent.TextBox = this;
		
		OnTextComponentChanged();
		
		// Align tk2D Text with anchor
		SetTk2DDisplayAnchor();
		
		base.Start();
        m_bStarted = true;
	}	

	// Called if the associated text component has changed
	public void OnTextComponentChanged()
	{
		if(m_TextComponent != null)
		{
			m_TextMesh.text = m_TextComponent.Text;
			if(m_TextMesh.charsLimited == false)
			{
				m_TextMesh.maxChars = -1;
			}
			// Strict line breaking is on only for languages the loca manager reports as having no
			// whitespace between words.
			m_TextMesh.StrictLineBreak = CDralaviaLocaManager.GetInstance().IsLanguageWithoutWhitespace;
			m_TextMesh.Commit();
		}	
	}
	
	override public void UpdateVertices()
	{
		SetTk2DDisplayAnchor();
		
		if(m_TextMesh != null)
			m_TextMesh.AnchorOffset = GetRelativeAnchor();
	}

	override protected void OnResize()
	{
		if(m_TextMesh != null)
		{
			m_TextMesh.TextArea = Size;
		}
		
		base.OnResize();
	}

	public bool CheckDimensions()
	{
		if(m_TextMesh != null)
		{
			Vector2 vDimensions = m_TextMesh.GetMeshDimensionsForString(m_TextMesh.text, true);
			
			// Absolute values are compared because the measured height can be negative; the text
			// fails if either axis exceeds m_vSize.
			if(Mathf.Abs(vDimensions.x) > m_vSize.x || Mathf.Abs(vDimensions.y) > m_vSize.y)
			{
				return false;
			}
		}
		
		return true;
	}

    public Vector2 GetTextDimensions()
    {
        // No null check here, so the mesh must already exist, for example after Start.
        Vector2 vDimensions = m_TextMesh.GetMeshDimensionsForString(m_TextMesh.text, true);
        vDimensions.y = -vDimensions.y;
        return vDimensions;
    }

    public void FitToSize()
    {
        if (m_TextComponent != null)
        {
            // Each pass multiplies the scale by 0.95, so after n passes it is 0.95^n of the start;
            // ten passes give about 0.60. Commit runs once after the loop.
            while (!CheckDimensions())
            {
                m_TextMesh.scale = m_TextMesh.scale * 0.95f;
            }
            m_TextMesh.Commit();
        }
    }

    // Set Text with Parameters
    public void SetTextParameters(object[] _Parameters)
    {
        // Uses the current LocaId, which is 0 when there is no text component.
        Text = CDralaviaLocaManager.GetInstance().Get(LocaId, _Parameters);
    }

    public void SetTextParameters(int _LocaId, object[] _Parameters)
    {
        Text = CDralaviaLocaManager.GetInstance().Get(_LocaId, _Parameters);
    }

    private void SetTk2DDisplayAnchor()
	{
		// Unity's TextAnchor runs UpperLeft to LowerRight in rows of three, so vertical index
		// times three plus horizontal index picks the cell, e.g. 1*3+2 = 5, MiddleRight; this
		// assumes both alignments are numbered 0 to 2 in that order.
		TextAnchor texAnchor = (TextAnchor)((int)AlignV*3 + (int)AlignH);
		
		if(m_TextMesh != null)
			m_TextMesh.SetDisplayAnchor (texAnchor);
	}
}
