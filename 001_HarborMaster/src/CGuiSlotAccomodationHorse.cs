/*
 * Shows a horse accommodation slot, choosing among locked, free, buy, ready, busy, wish and
 * claimable panels. While the slot is active it listens to the horse's current building wish
 * producer, so a producer turning claimable refreshes the state at once. OnUpdate also refreshes
 * every frame while a valid wish waits without production.
 */
using UnityEngine;
using static CRTypes;

[SlotType(ESlotType.HORSE)]
[GuiStatePanel(0, "Locked", typeof(CSlotStatePanelLocked))]
[GuiStatePanel(1, "Free", typeof(CSlotStatePanelAccomodationHorseFree))]
[GuiStatePanel(2, "Ready", typeof(CSlotStatePanelAccomodationHorseReady))]
[GuiStatePanel(3, "Buy", typeof(CSlotStatePanelBuy))]
[GuiStatePanel(4, "Busy", typeof(CSlotStatePanelAccomodationHorseBusy))]
[GuiStatePanel(5, "Wish_available", typeof(CSlotStatePanelAccomodationHorseWishAvailable))]
[GuiStatePanel(6, "Wish_not_available", typeof(CSlotStatePanelAccomodationHorseWishNotAvailable))]
[GuiStatePanel(7, "Claimable", typeof(CSlotStatePanelAccomodationHorseClaimable))]
public class CGuiSlotAccomodationHorse : CGuiCharacterSlotBase {
    protected override void OnActivate() {
        base.OnActivate();
        
        if( SlotCharacter != null ) {
            // The handler is attached only if both a character and a producer exist at activation;
            // a producer that appears later gets no handler until the next activation.
            CBuildingActionProducer producer = GetCurrentBuildingWishProducer();
            if( producer != null ) {
                producer.delegateStateChanged += OnProducerStateChange;
            }
        }
    }

    protected override void OnDeactivate() {
        base.OnDeactivate();
        
        if( SlotCharacter != null ) {
            // Mirrors OnActivate so the handler is detached before the slot goes inactive.
            CBuildingActionProducer producer = GetCurrentBuildingWishProducer();
            if( producer != null ) {
                producer.delegateStateChanged -= OnProducerStateChange;
            }
        }
    }

    /// <summary>
    /// Checked in order: a running producer means busy, then a claimable producer, then a pending
    /// wish; only if none apply is the slot ready. A slot marked used with no character is ready.
    /// </summary>
    protected override EGuiSlotState DetermineGuiStateForUsedSlot() {
        if( SlotCharacter == null ) {
            return EGuiSlotState.READY;
        }

        // check if horse is producing
        CBuildingActionProducer accommodationProducer = GetCurrentBuildingWishProducer();
        if (accommodationProducer != null)
        {
            // Running is tested before claimable, so a producer reporting both shows BUSY; a
            // producer that is neither falls through to the wish checks.
            if (accommodationProducer.IsRunning)
            {
                return EGuiSlotState.BUSY;
            }
            if (accommodationProducer.IsClaimable()) {
                return EGuiSlotState.CLAIMABLE;
            }
        }
        // check if if horse has wish active that is not currently being produced
        if( SlotCharacter.WishActive && !SlotCharacter.BuildingWishProducingActive ) {
            // A wish already being produced is skipped above; otherwise grantability picks between
            // the two wish panels.
            if( SlotCharacter.IsCurrentWishGrantable() ) {
                return EGuiSlotState.WISH_AVAILABLE;
            }
            return EGuiSlotState.WISH_NOT_AVAILABLE;
        }
        return EGuiSlotState.READY;
    }

    public override void OnUpdate() {
        base.OnUpdate();

        // Polls each frame while a valid wish is pending and not in production, so grantability is
        // re-evaluated without waiting for an event.
        if( SlotData.IsUsed && m_lastWish.IsWishValid && !SlotCharacter.BuildingWishProducingActive ) {
            UpdateSlotData();
        }
    }

    public void OnProducerStateChange( CRProducerBase _producer ) {
        if( SlotCharacter == null ) {
            return;
        }

        CBuildingActionProducer accommodationProducer = GetCurrentBuildingWishProducer();
        if( accommodationProducer == null ) {
            return;
        }

        // A sender other than the producer that is current now is treated as a configuration error
        // and throws.
        if( accommodationProducer != _producer ) {
            throw new GameConfigException( "Invalid Producer in OnProducerStateChange" );
        }
        
        if( _producer.IsClaimable() ) {
            UpdateSlotData();
            // Detaches itself after the first claimable notification, so later state changes of
            // this producer no longer refresh the slot through this path.
            _producer.delegateStateChanged -= OnProducerStateChange;
        }
    }
}
