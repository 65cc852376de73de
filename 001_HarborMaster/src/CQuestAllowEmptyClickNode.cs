/*
 * A tutorial graph node that copies its boolean input into the selection manager's empty-click
 * setting on every update.
 */
using Dralavia.VSL;
using RailWorld.VSL;

[VSLNode("Allow Empty Click", "Tutorial/")]
public class CQuestAllowEmptyClickNode : Dralavia.VSL.CVSLNode {
    public CQuestAllowEmptyClickNode() : base() {
    }
    
    [NodeInputContactField("Allow Empty Click")]
    CBoolContact m_AllowEmptyClick;

    public override void Update() {
    
        base.Update();
        
        CSelectionManager.Instance.IsEmptyClickAllowed = m_AllowEmptyClick.Value;
    }
    
}
