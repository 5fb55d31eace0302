/*
 * Simulates a fired bullet turn by turn. It flies toward the target position if it is set to hit,
 * otherwise toward the miss position. On arrival it damages the target bot if still hitting, then
 * unregisters and disposes itself. A null target bot makes it a miss from the start.
 */
using UnityEngine;
using GARVINOR.Plugins.Vector;
using GARVINOR.Plugins.DeterministGame;

namespace GARVINOR.Games.Gladiabots;

public class Bullet : GladiabotsEntity
{
    public Vector3L StartPosition { get; private set; }
    public Vector3L TargetPosition { get; private set; }

    private Bot targetBot;
    private bool shouldHit;
    private long damages;
    private Vector3L missPosition;

    public Bullet(int playerID, Vector3L startPosition, Vector3L targetPosition, Vector3L missPosition, Bot targetBot, long damages)
        : base(playerID, startPosition)
    {
        StartPosition = startPosition;
        TargetPosition = targetPosition;

        this.missPosition = missPosition;
        
        this.targetBot = targetBot;
        this.damages = damages;
        shouldHit = !(targetBot == null);
    }

    public override void Turn()
    {
        base.Turn();

        // The bot could have been destroyed by another bullet at the same turn
        // In such case, go ahead and pass through
        if (shouldHit)
        {
            shouldHit = (targetBot.Health > 0);
        }

        // Destination
        Vector3L destPosition = (shouldHit) ? TargetPosition : missPosition;

        // Position is moved in place at the configured bullet speed over one turn duration; a true
        // result is treated as arrival.
        if (Vector3L.MoveToPosition(ref Position, destPosition, GladiabotsGame.Instance.Config.BulletsMoveSpeed, GladiabotsGame.Instance.TurnDuration, 0) == true)
        {
            if (shouldHit)
            {
                // The hit direction passed points from the target back toward the shooter's start
                // position.
                targetBot.Hit(damages, Position, StartPosition - TargetPosition);
            }
            
            Unregister();
            Dispose();
        }
    }

    public override Vector3L GetForwardDirection()
    {
        // The direction is not normalized; BulletViewer orients the model with this same
        // difference.
        return (TargetPosition - StartPosition);
    }
}
