/*
 * List row for one AINodeAction. It shows the action's name and icon, and hands a click on its
 * toggle to the shared node editor, which then applies that action to the node being edited.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeActionUIListElement : ToggleListElement<AINodeAction>
    {
        // UI //////////////////////////////////////////////////////////////////
        [SerializeField] private Text label;
        [SerializeField] private Image icon;

        // UIListElement ///////////////////////////////////////////////////////
        public override void SetData(AINodeAction action)
        {
            base.SetData(action);
            label.text = action.ToString();
            Sprite actionSprite = GladiabotsGame.Instance.GetActionSprite(action);
            // The sprite is only replaced when one exists, and the icon is disabled otherwise, so
            // a reused row whose action has no sprite does not show the previous action's image.
            if(actionSprite != null)
            {
                icon.sprite = actionSprite;
            }
            icon.enabled = actionSprite != null;
        }

        // ToggleListElement ///////////////////////////////////////////////////
        protected override void OnToggleClicked()
        {
            base.OnToggleClicked();
            AINodeEditorPanel.Instance.OnActionValueSelected(ElementData);
        }
    }
}
