/*
 * A toggle list row for one target type: it shows the type's name and sprite, and forwards a click
 * to the node editor panel.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeTargetTypeUIListElement : ToggleListElement<AINodeTargetType>
    {
        // UI //////////////////////////////////////////////////////////////////
        [SerializeField] private Text label;
        [SerializeField] private Image icon;

        // UIListElement ///////////////////////////////////////////////////////
        public override void SetData(AINodeTargetType targetType)
        {
            base.SetData(targetType);
            label.text = targetType.ToString();
            Sprite targetTypeSprite = GladiabotsGame.Instance.GetTargetTypeSprite(targetType);
            if(targetTypeSprite != null)
            {
                icon.sprite = targetTypeSprite;
            }
            // The image is shown only when the game has a sprite for this type.
            icon.enabled = targetTypeSprite != null;
        }

        // ToggleListElement ///////////////////////////////////////////////////
        protected override void OnToggleClicked()
        {
            base.OnToggleClicked();
            // Forwards the clicked type to the editor panel singleton after the base toggle
            // handling.
            AINodeEditorPanel.Instance.OnTargetTypeValueSelected(ElementData);
        }
    }
}
