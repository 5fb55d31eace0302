/*
 * Singleton panel that asks for a line of text and keeps the OK button enabled only while the
 * input passes validation. ShowFor stores the length bounds, forbidden values and callbacks, then
 * validates the initial text. OnInputChanged validates again on each edit, colouring the input and
 * showing the reason it fails. OK passes the current text to its callback and Cancel runs its own
 * callback, both after hiding the panel.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
	public class TextInputPanel : UIPanel
	{
		private enum InputValidity
		{
			OK,
			Empty,
			TooShort,
			TooLong,
			Forbiden,
		}

		public delegate void OKCallback(string text);
		public delegate void CancelCallback();

		[SerializeField]
		private Text titleLabel;
		[SerializeField]
		private Text placeholderLabel;
		[SerializeField]
		private Text inputLabel;
		[SerializeField]
		private InputField inputField;
		[SerializeField]
		private Color invalidColor;
		[SerializeField]
		private Color validColor;
		[SerializeField]
		private Text invalidInputLabel;
		[SerializeField]
		private Button okButton;

		private OKCallback okCallback;
		private CancelCallback cancelCallback;
		private List<string> forbidenInputs;
		private string forbidenInputErrMsg;
		private int minLength;
		private int maxLength;

		public static TextInputPanel Instance
		{
			get;
			private set;
		}
	
		public TextInputPanel()
		{
			Instance = this;
		}

		public void ShowFor(string title, string placeholder, string initialInput, int minLength, int maxLength, List<string> forbidenInputs, string forbidenInputErrMsg, OKCallback okCallback, CancelCallback cancelCallback = null)
		{
			this.Show();
			this.forbidenInputs = forbidenInputs;
			this.minLength = minLength;
			this.maxLength = maxLength;
			this.forbidenInputErrMsg = forbidenInputErrMsg;
			this.titleLabel.text = title;
			this.placeholderLabel.text = placeholder;
			this.inputField.text = initialInput;
			this.okCallback = okCallback;
			this.cancelCallback = cancelCallback;
			// Validating right away sets the button state and colour for the initial input, which
			// may already be invalid.
			this.OnInputChanged();
		}

		/// <summary>
		/// Checks run in order and the first failure wins: empty, shorter than minLength, longer
		/// than maxLength, then an exact case-sensitive match in forbidenInputs. With minLength 3
		/// and maxLength 12, "ab" is TooShort and a 13-character name is TooLong. An empty input is
		/// rejected even when minLength is 0.
		/// </summary>
		InputValidity GetInputValidity()
		{
			string input = this.inputField.text;
		
			if (input.Length == 0)
			{
				return InputValidity.Empty;
			}
			if (input.Length < this.minLength)
			{
				return InputValidity.TooShort;
			}
			if (input.Length > this.maxLength)
			{
				return InputValidity.TooLong;
			}
			if (this.forbidenInputs != null && this.forbidenInputs.Contains(input))
			{
				return InputValidity.Forbiden;
			}

			return InputValidity.OK;
		}

		public void OnInputChanged()
		{
			this.invalidInputLabel.text = string.Empty;
			var inputValidity = this.GetInputValidity();
			if (inputValidity == InputValidity.OK)
			{
				this.inputLabel.color = this.validColor;
				this.okButton.interactable = true;
			}
			else
			{
				this.inputLabel.color = this.invalidColor;
				this.okButton.interactable = false;

				// Empty has no case here, so an empty input only disables OK and leaves the reason
				// label blank.
				switch (inputValidity)
				{
					case InputValidity.TooShort: this.invalidInputLabel.text = string.Format("Input is too short! ({0} chars min)", this.minLength); break;
					case InputValidity.TooLong: this.invalidInputLabel.text = string.Format("Input is too long! ({0} chars max)", this.maxLength); break;
					case InputValidity.Forbiden: this.invalidInputLabel.text = this.forbidenInputErrMsg; break;
				}
			}
        }

        public void OnEndEdit()
        {
        }
    
        public void OnOKButtonClick()
		{
			this.Hide();

			if (this.okCallback != null)
			{
				// The text is read after Hide, from the field as last validated.
				this.okCallback(this.inputField.text);
			}
		}

		public void OnCancelButtonClick()
		{
			this.Hide();

			if (this.cancelCallback != null)
			{
				this.cancelCallback();
			}
		}
	}
}
