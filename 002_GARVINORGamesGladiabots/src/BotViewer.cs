/*
 * Renders one Bot in the scene. Init sizes the range circles, labels and colors from the bot's
 * config. UpdateViewer refreshes the action icons, health and shield bars, the carried ball and a
 * target line, and ExecuteEvent plays the fire, shield and impact effects queued by the entity.
 * Selection is stored as GladiabotsGame's SelectedBotViewer, so Select and Unselect go through the
 * game before showing or hiding the marker, icons and ranges. LateUpdate shifts the body by a hit
 * offset that an impact sets and that then decays.
 */
using UnityEngine;
using GARVINOR.Plugins.UI;
using GARVINOR.Plugins.Pooling;
using GARVINOR.Plugins.Camera;
using GARVINOR.Plugins.Vector;
using GARVINOR.Plugins.DeterministGame;
using UnityEngine.Serialization;

namespace GARVINOR.Games.Gladiabots;

[SelectionBase]
public class BotViewer : GladiabotsEntityViewer
{
    [SerializeField] private Animator modelAnimator;
    [SerializeField] private Animator[] muzzleFlashAnimators;
    [SerializeField] private GameObject impactVFXPfb;
    [SerializeField] private GameObject explosionVFXPfb;

    [SerializeField] private Renderer ballRnd;

    [SerializeField] private RectTransform rangesContainerRectTfm;

    [FormerlySerializedAs("closeRangeRectTfm")]
    [SerializeField]
    private RectTransform shortRangeRectTfm;

    [SerializeField] private RectTransform mediumRangeRectTfm;
    [SerializeField] private RectTransform longRangeRectTfm;

    [SerializeField] private UnityEngine.UI.Text shortRangeHitChancesLabel;
    [SerializeField] private UnityEngine.UI.Text mediumRangeHitChancesLabel;
    [SerializeField] private UnityEngine.UI.Text longRangeHitChancesLabel;

    [SerializeField] private RectTransform selectionMarkerRT;

    [SerializeField] private RectTransform actionIconsContainer;
    [SerializeField] private UnityEngine.UI.Image actionIcon;
    [SerializeField] private UnityEngine.UI.Image actionTargetIcon;

    [SerializeField] private RectTransform healthBarRT;

    [FormerlySerializedAs("armorBarRT")]
    [SerializeField]
    private RectTransform shieldBarRT;

    [FormerlySerializedAs("armorBarGroup")]
    [SerializeField]
    private RectTransform shieldBarGroup;

    [SerializeField] private float modelMoveSpeedFactor;

    [SerializeField] private LineRenderer targetLine;
    [SerializeField] private Vector3 targetLineOffset;

    [SerializeField] private Transform shieldTfm;
    [SerializeField] private Transform shieldImpactTfm;
    [SerializeField] private MeshRenderer shieldRenderer;
    [SerializeField] private Animator shieldAnimator;
    [SerializeField] private Light shieldLight;
    [SerializeField] private ParticleSystem[] shieldImpactVFXs;
    [SerializeField] private Material[] shieldMaterials;
    [SerializeField] private Color[] shieldLightColors;

    [SerializeField] private Transform bodyTfm;
    [SerializeField] private float hitBodyBackwardOffsetAmount;
    [SerializeField] private float hitBodyRightOffsetAmount;
    [SerializeField] private float hitBodyRecoverySpeed;
    /// <summary>
    /// Added to the body's position every LateUpdate; a Bot_Impact event sets it and it is lerped
    /// back toward zero.
    /// </summary>
    private Vector3 hitBodyOffset;

    public Bot Bot { get; private set; }

    /// <summary>
    /// Cached in Awake; SetSelectability toggles it, and clicks only reach OnMouseUp while it is
    /// enabled.
    /// </summary>
    private Collider selectCollider;

    protected override void Awake()
    {
        base.Awake();

        selectCollider = GetComponent<Collider>();
    }

    public override void Init(Entity entity)
    {
        base.Init(entity);

        // The entity must be a Bot, since Bot is used below without a null check.
        Bot = Entity as Bot;

        // Action icons exist only for player 1's bots; UpdateViewer only refreshes them for player
        // 1 as well.
        actionIcon.enabled = (Bot.PlayerID == 1);
        actionTargetIcon.enabled = (Bot.PlayerID == 1);

        // The config range acts as a radius: doubling it and dividing by 1000 gives the circle's
        // width, e.g. MediumRange 4500 gives 9 by 9.
        shortRangeRectTfm.sizeDelta = (Bot.Config.ShortRange * 2 / 1000f * Vector2.one);
        mediumRangeRectTfm.sizeDelta = (Bot.Config.MediumRange * 2 / 1000f * Vector2.one);
        longRangeRectTfm.sizeDelta = (Bot.Config.LongRange * 2 / 1000f * Vector2.one);

        shortRangeHitChancesLabel.text = string.Format("{0} %", Bot.Config.ShortRangeAttackPrecision);
        mediumRangeHitChancesLabel.text = string.Format("{0} %", Bot.Config.MediumRangeAttackPrecision);
        longRangeHitChancesLabel.text = string.Format("{0} %", Bot.Config.LongRangeAttackPrecision);

        modelTfm.forward = Bot.GetForwardDirection().ToVector3();

        // A bot starts unselected, with its marker, icons and ranges hidden at once and its
        // collider enabled.
        selectionMarkerRT.Hide(ignoreAnimation: true);
        actionIconsContainer.Hide(ignoreAnimation: true);

        SetRangesVisibility(false);
        SetSelectability(true);

        // Bots without shield armor get no shield bar; UpdateViewer skips the shield ratio in the
        // same case.
        shieldBarGroup.SetVisibility(Bot.Config.ShieldArmor > 0);

        selectCollider.enabled = true;
    }

    protected override void SetPlayerColor ()
    {
        base.SetPlayerColor ();

        // PlayerID is 1-based, so player 1 uses index 0 of the shield materials, light colors and
        // impact effects; each array needs an entry for every player.
        shieldRenderer.material = shieldMaterials[Entity.PlayerID - 1];
        shieldLight.color = shieldLightColors[Entity.PlayerID - 1];

        // Only the impact effect for this player stays active, and ExecuteEvent plays that same
        // index.
        for (int i = 0; i < shieldImpactVFXs.Length; i++)
        {
            var go = shieldImpactVFXs[i].gameObject;
            go.SetActive(i == (Entity.PlayerID - 1));
        }
    }

    public override void UpdateViewer()
    {
        base.UpdateViewer();

        if (Bot.PlayerID == 1)
        {
            actionIcon.enabled = (Bot.ActionNode != null);
            actionTargetIcon.enabled = (Bot.ActionNode != null);

            if (Bot.ActionNode != null)
            {
                actionIcon.sprite = GladiabotsGame.Instance.GetActionSprite(Bot.ActionNode.Action);
                actionTargetIcon.sprite = GladiabotsGame.Instance.GetTargetTypeSprite(Bot.ActionNode.TargetType);
            }
        }

        // Adding the difference sets scale x exactly to the ratio and leaves y and z unchanged,
        // e.g. 30 of 120 health gives x = 0.25.
        var healthRatio = (float)Bot.Health / Bot.Config.MaxHealth;
        healthBarRT.localScale += (healthRatio - healthBarRT.localScale.x) * Vector3.right;

        // armor bar
        if (Bot.Config.ShieldArmor > 0)
        {
            var armorRatio = (float)Bot.Shield / Bot.Config.ShieldArmor;
            shieldBarRT.localScale += (armorRatio - shieldBarRT.localScale.x) * Vector3.right;
        }

        // ball
        ballRnd.enabled = Bot.HasBall();

        // target line
        EntityViewer targetViewer = null;

        // The line is drawn only while this viewer is selected and the current action node has
        // targeting and is marked Valid in the bot's node statuses.
        if (IsSelected()
            && (Bot.ActionNode != null) && Bot.ActionNode.HasTargeting()
            && (Bot.NodeStatusesByID[Bot.ActionNode.ID] == AINodeStatus.Valid))
        {
            targetViewer = GladiabotsGame.Instance.GetEntityViewer(Bot.ActionTarget.ID);
        }

        // If no viewer was found, the line is hidden.
        if (targetViewer != null)
        {
            // Both ends get the same offset, so the line stays parallel to the segment between the
            // two viewers.
            targetLine.SetPosition(0, Tfm.position + targetLineOffset);
            targetLine.SetPosition(1, targetViewer.Tfm.position + targetLineOffset);
            targetLine.gameObject.SetActive(true);
        }
        else
        {
            targetLine.gameObject.SetActive(false);
        }
    }

    protected override void UpdateTransformFromEntity()
    {
        base.UpdateTransformFromEntity();

        // The signed speed is divided by 1000 and then by modelMoveSpeedFactor, e.g. 2000 with a
        // factor of 2 gives an animator MoveSpeed of 1.
        var moveSpeed = Bot.GetCurrentSignedMoveSpeed() / 1000f;

        modelAnimator.SetFloat("MoveSpeed", moveSpeed / modelMoveSpeedFactor);
        // Aiming stays on for as long as the current action is Attack, not only at the moment a
        // shot fires.
        modelAnimator.SetBool("IsAiming", (Bot.ActionNode != null) && (Bot.ActionNode.Action == AINodeAction.Attack));
    }

    protected override void ExecuteEvent(EntityEvent entityEvent)
    {
        switch (entityEvent.type)
        {
        case EntityEventType.Bot_Fire:
            // All muzzle flashes trigger together with the model's Attack animation.
            for (int i = 0; i < muzzleFlashAnimators.Length; i++)
            {
                muzzleFlashAnimators[i].SetTrigger("Fire");
            }

            modelAnimator.SetTrigger("Attack");
            break;

        case EntityEventType.Bot_ShieldImpact:
            var forward = entityEvent.forward.ToVector3();

            // The shield turns only when it is hidden or more than 30 degrees off, so hits from
            // nearly the same side do not snap it around; the impact marker below always faces the
            // hit.
            if ((!shieldRenderer.enabled)
                || (Vector3.Angle(shieldTfm.forward, forward) > 30f))
            {
                shieldTfm.forward = forward;
            }

            shieldImpactTfm.forward = forward;
            shieldAnimator.SetTrigger("Impact");
            shieldImpactVFXs[Bot.PlayerID - 1].Play();
            break;

        case EntityEventType.Bot_Impact:
            // Spawned from the pool at the event position offset by the viewers' parent and then
            // parented to it, so event positions are taken relative to that parent.
            var vfxGO = GameObjectPoolManager.Instance.Instantiate(impactVFXPfb, GladiabotsGame.Instance.EntityViewersParentTfm.position+entityEvent.position.ToVector3(), Quaternion.identity, null, true);
            var vfxTfm = vfxGO.GetComponent<Transform>();
            vfxTfm.forward = entityEvent.forward.ToVector3();
            vfxTfm.SetParent(GladiabotsGame.Instance.EntityViewersParentTfm);

            // Knocks the body back against the impact's forward direction and adds a random
            // sideways shift; LateUpdate applies and decays this offset.
            hitBodyOffset = hitBodyBackwardOffsetAmount * -vfxTfm.forward;
            hitBodyOffset += Random.Range(-hitBodyRightOffsetAmount, hitBodyRightOffsetAmount) * vfxTfm.right;
            break;

        default:
            base.ExecuteEvent(entityEvent);
            break;
        }
    }

    public override void RemoveFromGame()
    {
        base.RemoveFromGame();

        // Unselect does nothing unless this viewer is selected; otherwise it clears the game's
        // selection as the bot leaves.
        Unselect();

        // The explosion spawns one unit above the viewer.
        GameObjectPoolManager.Instance.Instantiate(explosionVFXPfb, Tfm.position + Vector3.up * 1f, Quaternion.identity, null, true);
    }

    private void OnMouseUp()
    {
        // A release right after a camera drag, over UI, or on mobile with other than exactly one
        // touch does not toggle selection.
        if (CameraController.Instance.WasDraggingOnPreviousFrame)
            return;

        if (UIManager.Instance.IsPointerOverUIElement())
            return;

        if (Application.isMobilePlatform && (Input.touchCount != 1))
            return;

        ToggleSelection();
    }

    public void ToggleSelection()
    {
        if (IsSelected())
        {
            Unselect();
        }
        else
        {
            Select();
        }
    }

    /// <summary>
    /// To be called when the bot was clicked.
    /// Tell the game that this bot was clicked, so that other bots will be unselected.
    /// Update the selection marker, etc.
    /// </summary>
    public void Select()
    {
        if (IsSelected())
            return;

        // Only player 1's bots can be selected unless debug mode is on.
        if ((Bot.PlayerID != 1) && !GladiabotsGame.Instance.DebugMode)
            return;

        // This must run before showing the marker, since IsSelected reads the game's
        // SelectedBotViewer.
        GladiabotsGame.Instance.SelectBotViewer(this);

        selectionMarkerRT.Show(ignoreAnimation: true);
        actionIconsContainer.Show(ignoreAnimation: true);
        SetRangesVisibility(true);
    }
    public void Unselect()
    {
        if (IsSelected() == false)
            return;

        // Clearing the game's selection first makes IsSelected false for later calls.
        GladiabotsGame.Instance.UnselectBotViewer(this);

        selectionMarkerRT.Hide(ignoreAnimation: true);
        actionIconsContainer.Hide(ignoreAnimation: true);
        SetRangesVisibility(false);
    }
    public bool IsSelected()
    {
        return (GladiabotsGame.Instance.SelectedBotViewer == this);
    }

    public void SetRangesVisibility(bool visibility)
    {
        rangesContainerRectTfm.SetVisibility(visibility);
    }

    public void SetSelectability(bool selectability)
    {
        selectCollider.enabled = selectability;
    }
    
    private void LateUpdate()
    {
        bodyTfm.position += hitBodyOffset;
        // Each frame the remaining offset shrinks by deltaTime * hitBodyRecoverySpeed of itself,
        // e.g. speed 6 at 60 fps keeps 90 percent of it per frame.
        hitBodyOffset = Vector3.Lerp(hitBodyOffset, Vector3.zero, Time.deltaTime * hitBodyRecoverySpeed);
    }
}
