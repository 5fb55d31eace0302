/*
 * A toggle list row for one target selector: it shows the selector's name and sprite, and it
 * reports clicks to the node editor panel.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeTargetSelectorUIListElement : ToggleListElement<AINodeTargetSelector>
    {
        // UI //////////////////////////////////////////////////////////////////
        [SerializeField] private Text label;
        [SerializeField] private Image icon;

        // UIListElement ///////////////////////////////////////////////////////
        public override void SetData(AINodeTargetSelector targetSelector)
        {
            base.SetData(targetSelector);
            label.text = targetSelector.ToString();
            Sprite targetSelectorSprite = GladiabotsGame.Instance.GetTargetSelectorSprite(targetSelector);
            if(targetSelectorSprite != null)
            {
                icon.sprite = targetSelectorSprite;
            }
            // When no sprite is found, the old sprite stays assigned but the image is disabled, so
            // nothing stale shows.
            icon.enabled = targetSelectorSprite != null;
        }

        // ToggleListElement ///////////////////////////////////////////////////
        protected override void OnToggleClicked()
        {
            base.OnToggleClicked();
            // Runs after the base toggle handling, then hands the clicked selector to the editor
            // panel singleton.
            AINodeEditorPanel.Instance.OnTargetSelectorValueSelected(ElementData);
        }
    }
}
