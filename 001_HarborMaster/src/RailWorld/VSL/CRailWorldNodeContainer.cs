/*
 * Links a node script to its quest or achievement and moves node state to and from a savegame.
 * SerializeToSaveGame collects data for each node keyed by node ID and clears Dirty.
 * DeSerializeFromSaveGame parses each key back to an ID and hands the data to that node.
 * OnFinished passes the end of the script on to each VSL node.
 */
using System;
using Dralavia.VSL;
using RailWorld.VSL.Serialization;

namespace RailWorld.VSL
{
    public class CRailWorldNodeContainer : CVSLNodeContainer
    {
		public CAchievement Achievement;
        public CQuest Quest;
        
        public void SerializeToSaveGame(ISerializedVSLContainer achievement)
		{
			foreach (CNode node in m_Nodes)
			{
				CVSLNode vslNode = node as CVSLNode;
				if (vslNode.HasSavegameSerialization)
				{
					CSerializedJsonVSLNode serializedNode = new CSerializedJsonVSLNode();
					vslNode.SerializeToSavegame(serializedNode);
					// Nodes that write no values are left out, so the savegame holds entries only
					// for nodes with state.
					if (serializedNode.HasAnyValues())
					{
						achievement.AddSerializedNode(vslNode.ID, serializedNode);
					}
				}
			}
			
			Dirty = false;
		}
		
		public void DeSerializeFromSaveGame(ISerializedVSLContainer serializedAchievement)
		{
			var jsonNodes = serializedAchievement.GetNodes();

			if (jsonNodes != null && jsonNodes.Count > 0)
			{
				if (jsonNodes.Count > 0)
				{
					foreach (string key in jsonNodes.Keys)
					{
						int keyInt = 0;
						// Keys must be integer node IDs. An unparsable key throws, while an
						// unknown ID or a node without savegame support only logs an error and the
						// remaining keys still load.
						if (Int32.TryParse(key, out keyInt))
						{
							CVSLNode node = GetNode(keyInt) as CVSLNode;
							if (node != null)
							{
								if (node.HasSavegameSerialization)
								{
							        CSerializedJsonVSLNode serializedNode = new CSerializedJsonVSLNode();
							        serializedNode.FromJSON(jsonNodes[key]);
							        node.DeSerializeFromSaveGame(serializedNode);
								}
								else
								{
									CDralaviaDebug.LogError("Node with id '" + keyInt + "' of type '" + node.GetType().Name + "' has no SavegameSerialization but serialized data!");
								}
							}
							else
							{
								CDralaviaDebug.LogError("There is no node with id '" + keyInt + "'!");
							}
						}
						else
						{
							throw new GameConfigException("Could not parse integer from key: '" + key + "'");
						}
					}
				}
			}
			else
			{
				// Missing or empty node data throws, so a container saved without entries must not
				// be passed here.
				throw new GameConfigException("There are no serialized nodes.");
			}
		}
		
		public void OnFinished()
		{
			foreach (CNode node in m_Nodes)
			{
				CVSLNode vslNode = node as CVSLNode;
				if (vslNode != null)
				{
					vslNode.OnFinished();
				}
			}
		}
	}
}
