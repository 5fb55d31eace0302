/*
 * Shows localized text in a sibling Text component, taking the text the label currently holds as
 * the localization key and replacing it with what LocalizationManager.Instance.Localize returns.
 * Update compares the label with the last string written here, so text put into the label by other
 * code is treated as a new key and localized on the next frame.
 */
using GARVINOR.Plugins.String;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GARVINOR.Plugins.Localization;

namespace GARVINOR.Plugins.UI
{
    /// <summary>
    /// a component for <see cref="Text"/> which allows text localization
    /// </summary>
    public class AdvancedText : AdvancedUIMonoBehaviour
    {
        private Text label;
        [SerializeField] private string localizationCategory = null;
        [SerializeField] private bool localizeOnStart = true;
        private string previousLocalizedText = null;
        
        protected override void Awake()
        {
            base.Awake();
            label = GetComponent<Text>();
        }

        protected override void Start()
        {
            base.Start();
            if (localizeOnStart)
            {
                // At Start the label still holds the text authored in the scene, so that text
                // becomes the key.
                SetLocalizationKey(label.text);
            }
        }

        public void SetLocalizationKey(string locKey)
        {
            SetLocalizationKey(localizationCategory,locKey);
        }

        public void SetLocalizationKey(string locCategory,string locKey)
        {
            string localizedText = LocalizationManager.Instance.Localize(locCategory, locKey);
            label.text = localizedText;
            // Remembering the output is what stops Update from treating the localized text itself
            // as a new key every frame.
            previousLocalizedText = localizedText;
        }

        private void Update()
        {
            if (label.text != previousLocalizedText)
            {
                SetLocalizationKey(label.text);
            }
        }
    }
}
