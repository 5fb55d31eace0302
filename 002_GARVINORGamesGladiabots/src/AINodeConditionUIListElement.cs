/*
 * List row for one AINodeCondition. It shows the condition's name and icon, and forwards a click
 * on its toggle to the shared node editor, which applies that condition to the node it is editing.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeConditionUIListElement : ToggleListElement<AINodeCondition>
    {
        // UI //////////////////////////////////////////////////////////////////
        [SerializeField] private Text label;
        [SerializeField] private Image icon;

        // UIListElement ///////////////////////////////////////////////////////
        public override void SetData(AINodeCondition condition)
        {
            base.SetData(condition);
            label.text = condition.ToString();
            Sprite conditionSprite = GladiabotsGame.Instance.GetConditionSprite(condition);
            // The sprite is only replaced when one exists, and the icon is disabled otherwise, so
            // a reused row whose condition has no sprite shows no leftover image.
            if(conditionSprite != null)
            {
                icon.sprite = conditionSprite;
            }
            icon.enabled = conditionSprite != null;
        }

        // ToggleListElement ///////////////////////////////////////////////////
        protected override void OnToggleClicked()
        {
            base.OnToggleClicked();
            // ElementData is the condition this row was last given through SetData.
            AINodeEditorPanel.Instance.OnConditionValueSelected(ElementData);
        }
    }
}
