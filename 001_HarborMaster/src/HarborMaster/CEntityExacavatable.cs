/*
 * Abstract base for stationary excavatable entities that are never selectable and whose resource
 * producer runs only while the entity sits in the buildable area. It subscribes to
 * GridFlagsChanged in OnInit and unsubscribes in OnDeInit. Grid-flag changes re-evaluate the
 * producer only after PostInit has set it once.
 */
using System.Reflection;
using Dralavia.VSL;

namespace HarborMaster
{
	[Obfuscation(Exclude=true)]
	public abstract class CEntityExacavatable : CEntityStationary
	{
		private bool m_bPostInitDone = false;
		private bool m_bHelpProducerDisabled = false;
		protected bool m_bWithoutForgeinProducer = false;

		public abstract EExcavatableCategory Category {get;}

		public bool HelpProducerDisabled {
			get { return m_bHelpProducerDisabled; }
			set { m_bHelpProducerDisabled = value; }
		}


		protected override void OnInit()
		{
			base.OnInit();
				
			CHomeTownManager.Instance.GridFlagsChanged += this.OnTerrainGridFlagsChanged;
		}

		public override void OnDeInit()
		{
			base.OnDeInit();

			if(CHomeTownManager.Instance != null)
			{
				CHomeTownManager.Instance.GridFlagsChanged -= this.OnTerrainGridFlagsChanged;
			}
		}

		public override void PostInit()
		{
			base.PostInit();
			this.UpdateProducerState();
			m_bPostInitDone = true;
		}

        public override bool IsCurrentlySelectable()
        {
            return false;
        }

		private void OnTerrainGridFlagsChanged()
		{
			if (m_bPostInitDone)
			{
				this.UpdateProducerState();
			}
		}

		/// <summary>
		/// Switches between two states only: an inactive core becomes ready inside the buildable
		/// area, and a ready producer goes inactive outside it. It does nothing when help
		/// production is disabled, or when the entity is in a foreign game with
		/// m_bWithoutForgeinProducer set.
		/// </summary>
		private void UpdateProducerState()
		{
			// don't update if the producer is disabled
			if (m_bHelpProducerDisabled || (m_IsResidingInForeignGame && m_bWithoutForgeinProducer))
				return;

			CResourceProducer producer = this.GetResourceProducer();

			if (CTerrain.Current.Grid.IsInBuildableArea(this.GridPosition))
			{
				if (producer.IsInactiveCore)
				{
					producer.SetReadyForProduction();
				}
			}
			else
			{
				if (producer.IsReadyForProduction)
				{
					producer.SetInactive();
				}
			}
		}
	}
}
