/*
 * Singleton image whose fill amount LongTouch uses to show press progress; the last constructed
 * instance becomes Instance, and Icon is only set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
	public class LongTouchIcon : AdvancedUIMonoBehaviour
	{
		public static LongTouchIcon Instance
		{
			get;
			private set;
		}
	
		public Image Icon
		{
			get;
			private set;
		}
	
		public LongTouchIcon()
		{
			Instance = this;
		}
	
		protected override void Awake()
		{
			base.Awake();
			this.Icon = this.GetComponent<Image>();
		}
	}
}
