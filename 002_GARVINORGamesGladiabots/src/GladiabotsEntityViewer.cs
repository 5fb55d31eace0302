/*
 * Base viewer for game entities. Init colors the renderers, UI texts, images and lines by the
 * entity's player. UpdateViewer drains the entity's pending events into ExecuteEvent, which
 * subclasses override for their own event types. The events are cleared after each update, so each
 * one is handled once.
 */
using UnityEngine;
using GARVINOR.Plugins.UI;
using GARVINOR.Plugins.DeterministGame;

namespace GARVINOR.Games.Gladiabots;

public class GladiabotsEntityViewer : EntityViewer
{
    [SerializeField] protected Renderer[] colorRenderers;
    [SerializeField] protected UnityEngine.UI.Text[] colorUITexts;
    [SerializeField] protected UnityEngine.UI.Image[] colorUIImages;
    [SerializeField] protected LineRenderer[] colorLineRnds;
    [SerializeField] private Material[] playerMaterials;
    [SerializeField] private RectTransform tutorialUI;

    private GladiabotsEntity gbEntity;

    public override void Init(Entity entity)
    {
        base.Init(entity);

        // UpdateViewer uses gbEntity without a null check, so the entity must be a
        // GladiabotsEntity.
        gbEntity = entity as GladiabotsEntity;
        SetPlayerColor();
        SetTutorialUIVisibility(false);
    }

    protected virtual void SetPlayerColor()
    {
        // A PlayerID of 0 or less skips all coloring; IDs are 1-based, so player 1 uses index 0 of
        // every color and material array.
        if (Entity.PlayerID > 0)
        {
            for (int i = 0; i < colorRenderers.Length; i++)
            {
                var pMaterials = playerMaterials;
                // If no materials are set on this viewer, it uses the game config's player
                // materials.
                if ((pMaterials == null) || (pMaterials.Length == 0))
                {
                    pMaterials = GladiabotsGame.Instance.Config.PlayerMaterials;
                }

                colorRenderers[i].material = pMaterials[Entity.PlayerID - 1];
            }

            for (int i = 0; i < colorUITexts.Length; i++)
            {
                // The player color is combined with each element's current color through
                // MixRGBAndA.
                colorUITexts[i].color = GladiabotsGame.Instance.Config.PlayerColors[Entity.PlayerID - 1].MixRGBAndA(colorUITexts[i].color);
            }

            for (int i = 0; i < colorUIImages.Length; i++)
            {
                colorUIImages[i].color = GladiabotsGame.Instance.Config.PlayerColors[Entity.PlayerID - 1].MixRGBAndA(colorUIImages[i].color);
            }
            
            for (int i = 0; i < colorLineRnds.Length; i++)
            {
                colorLineRnds[i].SetColors(GladiabotsGame.Instance.Config.PlayerColors[Entity.PlayerID - 1], GladiabotsGame.Instance.Config.PlayerColors[Entity.PlayerID - 1]);
            }
        }
    }

    public override void UpdateViewer()
    {
        base.UpdateViewer();

        var events = gbEntity.GetPendingEvents();

        // Events are handled in the order the entity queued them.
        for (int i = 0; i < events.Count; i++)
        {
            ExecuteEvent(events[i]);
        }
        
        gbEntity.ClearEvents();
    }

    protected virtual void ExecuteEvent(EntityEvent entityEvent)
    {
        // Reached only for event types that no override handles; BotViewer forwards its unmatched
        // types here.
        UnityEngine.Debug.LogError("BWEntityViewer.ExecuteEvent: invalid event! (" + entityEvent.type + ")");
    }

    public void SetTutorialUIVisibility(bool visibility)
    {
        // Viewers without tutorial UI ignore this call.
        if (tutorialUI != null)
        {
            tutorialUI.SetVisibility(visibility);
        }
    }
}
