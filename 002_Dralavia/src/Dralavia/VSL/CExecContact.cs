
namespace Dralavia.VSL
{
	//Node contact containing one single execution command, will init an node execution when executed.
	//Used by exec nodes
	[ContactFactory("Exec Contact")]
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = false)]
	public class CExecContact : CGenericNodeContact<CExec>
	{
		//When executed, call this delegate
		public CDralaviaGenericDelegate<System.Action> OnExec;
		public bool UpdateNode = true;
		/// <summary>
		/// Static, so this one switch enables or disables execution on every exec contact at once.
		/// </summary>
		private static bool m_DoExecutions = true;
		public static bool DoExecutions
		{
			get { 
				return m_DoExecutions; 
			}
			set{
				m_DoExecutions = value;
			}
		}
		//Exec contacts allow multiple links
		public override bool AllowsMultipleLinks
		{
			get
			{
				return true;
			}
		}
		private float m_LastExecutionTime = -1.0f;
		public float LastExecutionTime
		{
			get {
				return m_LastExecutionTime;
			}
			set{
				m_LastExecutionTime = value;
			}
		}
		//Sets contact in excecution
		public void Execute()
		{
			// While executions are disabled or a recursive update is running, nothing happens, not
			// even the timestamp update.
			if(!DoExecutions || CVSLNode.DoRecursiveUpdate)
				return;

			// Unscaled time, so the timestamp keeps advancing while the time scale is 0.
			m_LastExecutionTime = UnityEngine.Time.unscaledTime;
			//Call delegates
			if(CDralaviaGenericDelegate<System.Action>.IsValid(OnExec))
			{
				OnExec.Invoke();
			}
			//if/else for now so no one adds other Exec contacts to the list instead of doing a delegate.
			if(ContactType == ContactTypeEnum.Output)
			{			
				if(Connections.Count > 0)
				{
					//Exec connected node on every connection
					foreach(CNodeLink entry in Connections)
					{
						CExecContact contact = entry.EndContact as CExecContact;
						if(contact != null)
						{
							contact.Execute();
						}
					}
				}
			}
			else
			{
				{
					CVSLNode Node = Parent as CVSLNode;
					// With UpdateNode false, an input contact runs only its OnExec delegate and
					// the parent node is not updated.
					if(Node != null && UpdateNode)
					{
						Node.OnUpdate();
					}
				}
			}
		}
	}
}
