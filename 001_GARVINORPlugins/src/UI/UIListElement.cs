/*
 * Base for a list row that stores its bound item and renames its GameObject after the item's
 * ToString, so a reference-type item must not be null.
 */
using UnityEngine;

namespace GARVINOR.Plugins.UI
{
	/// <summary>
	/// UI element.
	/// </summary>
	public class UIListElement<T> : AdvancedUIMonoBehaviour
	{
		public T ElementData
		{
			get;
			protected set;
		}

		public virtual void SetData(T elementData)
		{
			this.ElementData = elementData;
			this.name = this.ElementData.ToString();
		}
	}
}
