/*
 * Panel listing the player's AIs. Each time it is about to be shown, it refills its list from the
 * game and reselects the row that was selected before. The constructor publishes the most recently
 * created panel through the static Instance property.
 */
using GARVINOR.Plugins.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class AIListPanel : UIPanel
    {
        // Instance ////////////////////////////////////////////////////////////
        public static AIListPanel Instance { get; private set; }
        public AIListPanel() { Instance = this; }

        // AIs /////////////////////////////////////////////////////////////////
        public AIUIList AIList { get { return aiList; } }
        [UnityEngine.SerializeField] private AIUIList aiList;

        // Game ////////////////////////////////////////////////////////////////
        public void UpdateList()
        {
            // The selection is kept by position, not by AI, so if the game's list changed length
            // or order, the same index may now point to a different AI.
            int previouslySelectedAIIndex = aiList.GetSelectedElementIndex();
            System.Collections.Generic.List<AI> aIs = GladiabotsGame.Instance.GetAIs();
            aiList.SetData(aIs);
            aiList.SelectElementByIndex(previouslySelectedAIIndex);
        }

        // UIPanel /////////////////////////////////////////////////////////////
        protected override void PreShow()
        {
            base.PreShow();
            UpdateList();
        }
    }
}
