/*
 * Singleton panel that shows a title and a message; Show(title, message) sets both labels before
 * the base Show displays the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
	public class MessagePanel : UIPanel
	{
		[SerializeField]
		private Text titleLabel;
		[SerializeField]
		private Text messageLabel;
	
		public static MessagePanel Instance
		{
			get;
			private set;
		}
	
		public MessagePanel()
		{
			Instance = this;
		}
	
		public void Show(string title, string message)
		{
			this.titleLabel.text = title;
			this.messageLabel.text = message;
		
			this.Show();
		}
	}
}
