/*
 * Singleton panel that asks a question with two labelled answers and runs the callback that
 * matches the button pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
	public class ABQuestionPanel : UIPanel
	{
		public delegate void AAnswerCallback();
		public delegate void BAnswerCallback();

		[SerializeField]
		private Text titleLabel;
		[SerializeField]
		private Text messageLabel;
		[SerializeField]
		private Text aAnswerLabel;
		[SerializeField]
		private Text bAnswerLabel;

		private AAnswerCallback aAnswerCallback;
		private BAnswerCallback bAnswerCallback;

		public static ABQuestionPanel Instance
		{
			get;
			private set;
		}

		public ABQuestionPanel()
		{
			Instance = this;
		}

		/// <summary>
		/// Labels and callbacks are overwritten on each call, so only the latest question's
		/// callbacks run; the B callback may be left out.
		/// </summary>
		public void Show(string title, string message, string aAnswer, string bAnswer, AAnswerCallback aAnswerCallback, BAnswerCallback bAnswerCallback = null)
		{
			this.titleLabel.text = title;
			this.messageLabel.text = message;
			this.aAnswerLabel.text = aAnswer;
			this.bAnswerLabel.text = bAnswer;
			this.aAnswerCallback = aAnswerCallback;
			this.bAnswerCallback = bAnswerCallback;
			this.Show();
		}

		public void OnAAnswerButtonClick()
		{
			// Hide is called before the callback, so a callback may open the panel again for a
			// follow-up question.
			this.Hide();

			if (this.aAnswerCallback != null)
			{
				this.aAnswerCallback();
			}
		}

		public void OnBAnswerButtonClick()
		{
			this.Hide();

			if (this.bAnswerCallback != null)
			{
				this.bAnswerCallback();
			}
		}
	}
}
