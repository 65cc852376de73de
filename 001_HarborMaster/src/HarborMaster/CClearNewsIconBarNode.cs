/*
 * A visual-script node that, on every Update, asks the main GUI's premium packages bar to remove
 * all buttons matching its category and tag inputs, repeating the removal each update rather than
 * once.
 */
using Dralavia.VSL;

namespace HarborMaster
{
	[VSLNodeAttribute("Clear NewsIconBar", "Tutorial/")]
	public class CClearNewsIconBarNode : CVSLNode
	{

		[NodeInputContactField("Filter Tag")]
		private CStringContact m_InputTag;
		[NodeInputContactField("Filter Category")]
		private CPremiumPackagesBarButtonCategoryContact m_InputCategory;

		public CClearNewsIconBarNode()
		{
		}

		public override void Update()
		{
			base.Update();

			CMainGUI.Instance.PremiumPackagesBar.RemoveAllButtons(this.m_InputCategory.Value, this.m_InputTag.Value);

		}

	}
}
