using UnityEngine;

/// <summary>
/// VSL Code node that defines an event trigger for when an entity is removed. This is the time when it is safe to get data about the entity.
/// Data outputed when event is triggered:
/// 
/// Entity - The element that was removed from the entity manager.
/// EntityID - The ID of the element that was removed from the enitty manager.
/// EntityName - The Name of the element that was removed from the entity manager.
/// EntityType - The type of the element that was removed from the entity manager.
/// EntityGridPosition - The grid position of the element that was removed from the entity manager.
/// EntityLevel - The level of the element that was removed from the entity manager.
/// 
/// </summary>
[Dralavia.VSL.VSLNode("Entity Removed Event", "Events/", CreateOutputExecutionNode = false, IsTriggerNode = true)]
public class CEntityRemovedEventNode : CEntityEventNodeBase
{
   /// <summary>
   /// Called when node is instantiated.
   /// </summary>
   /// <param name="id">Id of the node</param>
   /// <param name="name">Name of the node</param>
   public override void Initialize(int id, string name)
   {
      base.Initialize(id, name);

      // The event is only subscribed while the game is playing, so editor-time instances get no
      // callbacks.
      if (Application.isPlaying)
      {
         CEntityManager.Instance.OnEntityRemoved += OnEntityRemoved;
      }
   }

   /// <summary>
   /// Clean up when node is finished
   /// </summary>
   public override void OnFinished()
   {
      base.OnFinished();

      // The manager may already be destroyed at shutdown, so it is checked before unsubscribing.
      if(CEntityManager.Instance != null)
      {
         CEntityManager.Instance.OnEntityRemoved -= OnEntityRemoved;
      }
   }


   /// <summary>
   /// An entity has been removed from the entity manager. Checks if the entity is a candidate for the trigger and builds event data accordingly
   /// </summary>
   /// <param name="_entity">Entity that was removed.</param>
   void OnEntityRemoved(CEntity _entity)
   {
      // Removed entities that do not match the node filter produce no event data.
      if (EntityMatchesFilter(_entity))
      {
         CEntityEventData eventData = new CEntityEventData(_entity);
         AddEventData(eventData);
      }
   }
} //class CEntityRemovedEventNode
