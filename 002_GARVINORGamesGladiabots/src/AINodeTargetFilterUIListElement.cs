/*
 * A toggle list row for one target filter: it shows the filter's name and the sprite the game
 * returns for it.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AINodeTargetFilterUIListElement : ToggleListElement<AINodeTargetFilter>
    {
        // UI //////////////////////////////////////////////////////////////////
        [SerializeField] private Text label;
        [SerializeField] private Image icon;

        // UIListElement ///////////////////////////////////////////////////////
        public override void SetData(AINodeTargetFilter targetFilter)
        {
            base.SetData(targetFilter);
            label.text = targetFilter.ToString();
            Sprite targetFilterSprite = GladiabotsGame.Instance.GetTargetFilterSprite(targetFilter);
            // When no sprite exists, the previous sprite stays assigned, and disabling the image
            // keeps it hidden.
            if(targetFilterSprite != null)
            {
                icon.sprite = targetFilterSprite;
            }
            icon.enabled = targetFilterSprite != null;
        }
    }
}
