/*
 * Tallies the node's bool inputs on every Update, writing how many are true, how many there are
 * and whether all are true.
 */
namespace Dralavia.VSL
{
	/// <summary>
	/// Counts how many input bool are true
	/// </summary>
	public class CBooleanCountNode : CVSLNode
	{
		public CBooleanCountNode()
		{
		}
		public override void Update()
		{
			base.Update ();

			CGenericNodeContactValue<int> numTrueContact = GetOutput("Count") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<int> totalContact = GetOutput("Total Count") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<bool> allContact = GetOutput("All") as CGenericNodeContactValue<bool>;
			int numTrue = 0;
			int total = 0;
			foreach (CNodeContact contact in InputContacts)
			{
				// Inputs of other value types fail the cast and are skipped, counting toward
				// neither total.
				CGenericNodeContactValue<bool> boolContact = contact as CGenericNodeContactValue<bool>;
				if (boolContact != null)
				{
					++total;
					if (boolContact.Value == true)
					{
						++numTrue;
					}
				}
			}
			numTrueContact.Value = numTrue;
			totalContact.Value = total;
			// With no bool inputs both counts are 0, so All is true. Example: true, false, true
			// gives Count 2, Total 3, All false.
			allContact.Value = (numTrue == total) ? true : false;
		}
		



	}
}
