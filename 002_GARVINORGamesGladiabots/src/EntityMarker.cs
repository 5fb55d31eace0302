/*
 * Copies an entity's type and player from map data and places this marker at that entity's
 * position.
 */
using UnityEngine;
using GARVINOR.Plugins.Vector;

namespace GARVINOR.Games.Gladiabots;

public class EntityMarker : MonoBehaviour
{
    [SerializeField] private EntityType type;
    [SerializeField] private int playerID;

    public EntityType Type { get { return type; } }
    public int PlayerID { get { return playerID; } }

    public void Init(Map.EntityData entityData)
    {
        type = entityData.Type;
        playerID = entityData.PlayerID;

        // The name is "P", the player id and the type name, e.g. PlayerID 2 gives "P2" followed by
        // the type.
        name = "P" + entityData.PlayerID + entityData.Type.ToString();
        transform.localPosition = entityData.Position.ToVector3();
    }
}
