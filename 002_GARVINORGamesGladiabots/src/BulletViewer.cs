/*
 * Points the bullet's model along its flight, from start to target position, once at Init; the
 * entity must be a Bullet.
 */
using UnityEngine;
using GARVINOR.Plugins.Vector;
using GARVINOR.Plugins.DeterministGame;

namespace GARVINOR.Games.Gladiabots;

[SelectionBase]
public class BulletViewer : GladiabotsEntityViewer
{
    public override void Init(Entity entity)
    {
        base.Init(entity);

        var bullet = Entity as Bullet;
        
        Tfm.forward = (bullet.TargetPosition - bullet.StartPosition).ToVector3();
    }
}
