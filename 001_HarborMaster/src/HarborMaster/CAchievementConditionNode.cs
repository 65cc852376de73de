/*
 * VSL "If" node: on each Update it reads the boolean Condition input and executes the True output
 * when the value is true, otherwise the False output.
 */
using UnityEngine;
using Dralavia.VSL;

namespace HarborMaster
{
	[NodeInputContact( "Condition", typeof( CBoolContact ) )]
	[NodeOutputContact( "True", typeof( CExecContact ) )]
	[NodeOutputContact( "False", typeof( CExecContact ) )]
	[VSLNode( "If", "Logic/" )]
	internal class CAchievementConditionNode : CVSLNode
	{
		public CAchievementConditionNode() : base()
		{
		}

		public override void Update()
		{
			base.Update();

			// The contacts are fetched with as-casts, so a contact of another type comes back null
			// and the access below throws.
			CGenericNodeContactValue<bool> _contact = GetInput( "Condition" ) as CGenericNodeContactValue<bool>;
			CExecContact _true = GetOutput( "True" ) as CExecContact;
			CExecContact _false = GetOutput( "False" ) as CExecContact;

			if( _contact.Value )
				_true.Execute();
			else
				_false.Execute();
		}
	}
} // namespace HarborMaster
