using System;
using System.Collections.Generic;
using GARVINOR.Plugins.DataStorage;
using Newtonsoft.Json;
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// A bot's behaviour: a graph of nodes that starts at its root node. Changes made through the
	/// editor are saved with its storage manager.
	/// </summary>
	[Serializable]
	public class AI : StorableObject
	{
		[JsonProperty]
		public List<AINode> Nodes = new List<AINode>();

		public AI() : base()
		{
		}

		public AI(string name) : base(name)
		{
		}

		public override void CopyData(StorableObject originalObject)
		{
			base.CopyData(originalObject);

			AI originalAI = (AI)originalObject;
			Nodes = new List<AINode>();
			for (int i = 0; i < originalAI.Nodes.Count; i++)
			{
				AINode node = new AINode();
				node.Copy(originalAI.Nodes[i]);
				Nodes.Add(node);
			}
		}

		public AINode GetNode(int nodeID)
		{
			for (int i = 0; i < Nodes.Count; i++)
			{
				if (Nodes[i].ID == nodeID)
					return Nodes[i];
			}
			return null;
		}

		public AINode GetRootNode()
		{
			for (int i = 0; i < Nodes.Count; i++)
			{
				if (Nodes[i].Type == AINodeType.Root)
					return Nodes[i];
			}
			return null;
		}

		private int GetNextNodeID()
		{
			int nextID = 0;
			for (int i = 0; i < Nodes.Count; i++)
			{
				nextID = Mathf.Max(nextID, Nodes[i].ID + 1);
			}
			return nextID;
		}

		private void SaveIfStored()
		{
			if (StorageManager != null)
				Save();
		}

		public void AddRootNode()
		{
			AddNode(new AINode(AINodeType.Root, Vector2.zero));
			SaveIfStored();
		}

		/// <summary>Adds the node under a new ID; the caller links and saves it.</summary>
		public void AddNode(AINode node)
		{
			node.ID = GetNextNodeID();
			Nodes.Add(node);
		}

		/// <summary>Adds a copy of the node at that position, with the same outputs, and returns its ID.</summary>
		public int DuplicateNode(AINode node, Vector2 position)
		{
			AINode duplicate = new AINode();
			duplicate.Copy(node);
			duplicate.Position = position;
			AddNode(duplicate);
			SaveIfStored();
			return duplicate.ID;
		}

		/// <summary>Removes the node and every link that led to it.</summary>
		public void DeleteNode(AINode node)
		{
			Nodes.Remove(node);
			for (int i = 0; i < Nodes.Count; i++)
			{
				Nodes[i].Unlink(node.ID);
			}
			SaveIfStored();
		}
	}
}
