/*
 * Starts quest scripts: when the script starts it asks for an update, and that update sets every
 * boolean output to true.
 */
using Dralavia.VSL;

[VSLNode("Start", "Quest/", IsTriggerNode=true)]
[NodeOutputContact("Started", typeof(CBoolContact))]
public class CQuestStartNode : CVSLNode
{
    public override void OnVSLStarted(bool _isNew)
    {
        base.OnVSLStarted(_isNew);

        ParentContainer.NotifyNodeNeedsUpdate(this);   
    }

    public override void Update()
    {
        base.Update();
        // Every output that is a bool value contact is set; other outputs are skipped.
        foreach(CNodeContact contact in m_Outputs)
        {
            CGenericNodeContactValue<bool> boolContact = contact as CGenericNodeContactValue<bool>;
            if(boolContact != null)
            {
                boolContact.Value = true;
            }
        }
    }
}
