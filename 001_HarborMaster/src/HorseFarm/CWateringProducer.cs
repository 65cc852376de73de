/*
 * Resource producer that starts automatically and is claimed when the player presses its "Water"
 * overhead button. It finishes itself once the owner claims a building upgrader targeting stage 1.
 */
namespace HorseFarm
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CWateringProducer : CResourceProducer
    {
        public CWateringProducer()
        {
        }

        #region ResourceProducer overrides
        /// <summary>
        /// This method is called after allocation of the producer. The owning entity has to be
        /// passed to the method, as well.
        /// </summary>
        public override void Init(CEntity _Owner)
        {
            // These fields are set before base.Init runs, and the claim subscription is added
            // after it.
            m_StartMode = EStartMode.AUTOSTART;
            m_bAutoClaim = false;
            m_fIconAutoClaimTime = 1f;
            m_bUseProgressBar = false;
            SetClaimButton("Water", "OverheadUI/Overhead_Water");
            base.Init(_Owner);
            _Owner.m_OnProducerClaimed += OnOwnerProducerClaimed;
        }

        private void OnOwnerProducerClaimed(CRProducerBase _producer)
        {
            if (_producer is CRBuildingUpdgrader && ((CRBuildingUpdgrader)_producer).TargetStage == 1)
            {
                SetDone();
            }
        }

        public override void OnEntityOverheadButtonPressed(string _buttonId, Selectable _button)
        {
            base.OnEntityOverheadButtonPressed(_buttonId, _button);

            // Any button id beginning with "Water" claims, after the base handler has run.
            if (_buttonId.StartsWith("Water"))
            {
                TryClaim();
            }
        }
        #endregion
    }
}
