/*
 * Adds a Wish Id output to the entity info node, taken from the character's WishId or set to -1
 * otherwise.
 */
using UnityEngine;

using Dralavia.VSL;
using VSL = Dralavia.VSL;

[VSL.VSLNode("Character Info", "Value Provider/")]
public class CQuestCharacterInfo : CQuestEntityInfo
{	
	
	[NodeOutputContactField("Wish Id")]
	protected VSL.CIntContact m_WishId;
	
	public CQuestCharacterInfo () : base() {}
	
	public override void Update ()
	{
		base.Update();
	}
	
	protected override void UpdateOutputs (CEntity _entity)
	{
		base.UpdateOutputs(_entity);
		
		// A null entity also fails this test, so it yields -1.
		if(_entity is CEntityCharacter == true)
		{
			m_WishId.Value = (_entity as CEntityCharacter).WishId;
		}else
		{
			m_WishId.Value = -1;
		}
    }
}
