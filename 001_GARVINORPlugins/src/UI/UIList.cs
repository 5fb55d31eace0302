/*
 * Displays a collection as a table of pooled element objects, one per item, and shows the
 * scrollbar only when the table is taller than its scroll view. SetData resizes the element list
 * to the item count by recycling or instantiating prefabs through the pool manager. It then passes
 * each item to the element at the same index, in enumeration order. Update repeats the scrollbar
 * check every frame, because the table's height can change after SetData returns.
 */
using System.Collections.Generic;

using UnityEngine.UI;
using GARVINOR.Plugins.Transform;
using GARVINOR.Plugins.Pooling;
using GARVINOR.Plugins.Vector;

namespace GARVINOR.Plugins.UI
{
	using UnityEngine;
	/// <summary>
	/// UI list.
	/// </summary>
	public class UIList<T_DATA> : AdvancedUIMonoBehaviour
	{
		[SerializeField]
		private RectTransform elementTableRT;
		[SerializeField]
		private GameObject elementPfb;
		[SerializeField]
		private RectTransform scrollRectRT;
		[SerializeField]
		private Scrollbar scrollbar;

		/// <summary>
		/// Kept in step with the children it creates: after SetData its count equals the item
		/// count, and index i shows the i-th item enumerated.
		/// </summary>
		protected List<UIListElement<T_DATA>> uiElements = new List<UIListElement<T_DATA>>();

		private RectTransform scrollbarRT;
		/// <summary>
		/// Width offset of the scroll view as authored, restored whenever the scrollbar is visible.
		/// </summary>
		private float initscrollRectRight;

		protected override void Awake()
		{
			base.Awake();
		
			this.initscrollRectRight = this.scrollRectRT.sizeDelta.x;
		
			// Clean the list on startup
			foreach (UnityEngine.Transform child in this.elementTableRT.GetChildren())
			{
				Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public void SetData(ICollection<T_DATA> listData, GameObject elementPfb = null)
		{
			if (elementPfb != null)
			{
				this.elementPfb = elementPfb;
			}
		
			if (this.scrollbar != null)
			{
				// Resets the scrollbar to value 1 and full size before the content changes.
				this.scrollbar.value = 1.0f;
				this.scrollbar.size = 1.0f;
			}

			int elementCount = this.GetElementCount();
			// A null collection counts as zero items, so every element is recycled and the sync
			// step below is skipped.
			int listCount = listData != null ? listData.Count : 0;

			// Destroy unnecessary elements
			if (listCount < elementCount)
			{
				// The i--, i++ pair leaves i at listCount, so each pass removes the element at
				// that index until the list shrinks to listCount; for example, 5 elements and 3
				// items remove the old indices 3 and 4.
				for (int i = listCount; i < this.uiElements.Count; i--, i++)
				{
					var uiElement = this.uiElements[i];
				
					GameObjectPoolManager.Instance.Recycle(uiElement.gameObject);
					this.uiElements.RemoveAt(i);
				}
			}

			// Add missing elements
			if (listCount > elementCount)
			{
				for (int i = elementCount; i < listCount; i++)
				{
					// New elements come from the pool and are reparented under the table; the
					// prefab must carry a UIListElement of the same data type for GetComponent to
					// find it.
					var uiElementGO = GameObjectPoolManager.Instance.Instantiate(this.elementPfb, Vector3.zero, Quaternion.identity, null, true);
					var uiElementRT = uiElementGO.GetComponent<RectTransform>();
					uiElementRT.SetParentAndReset(this.elementTableRT);
				
					var uiElement = uiElementGO.GetComponent<UIListElement<T_DATA>>();
					this.uiElements.Add(uiElement);
				}
			}

			// Sync UI elements
			if (listData != null)
			{
				var listIt = listData.GetEnumerator();
				int i = 0;
				while (listIt.MoveNext())
				{
					var data = listIt.Current;
					// Index i is always in range here, because the two steps above made the
					// element count equal to listData.Count.
					var uiElement = this.uiElements[i];
					uiElement.SetData(data);
					i++;
				}
			}

			this.UpdateScrollbarDisplay();
		}
	
		public void Update()
		{
			this.UpdateScrollbarDisplay();
		}
	
		public void UpdateScrollbarDisplay()
		{
			if (this.scrollbar == null) return;
		
			if (this.scrollbarRT == null)
			{
				this.scrollbarRT = this.scrollbar.GetComponent<RectTransform>();
			}
		
			// Example: a table 800 high in a view 600 high shows the scrollbar and restores the
			// authored width offset; at 500 high the scrollbar is hidden and the offset becomes 0.
			bool visibleScrollbar = this.elementTableRT.rect.height > this.scrollRectRT.rect.height;
			this.scrollbarRT.SetVisibility(visibleScrollbar);
			this.scrollRectRT.sizeDelta = this.scrollRectRT.sizeDelta.SetX(visibleScrollbar ? this.initscrollRectRight : 0.0f);
		}

		/// <summary>
		/// Gets the element count.
		/// </summary>
		/// <returns>The element count.</returns>
		public int GetElementCount()
		{
			return this.uiElements != null ? this.uiElements.Count : 0;
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException for an index outside 0 to GetElementCount() - 1.
		/// </summary>
		public UIListElement<T_DATA> GetElement(int index)
		{
			return this.uiElements[index];
		}
	}
}
