/*
 * Asset listing the room prefabs that are available, as GameObject references.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Rooms Catalog")]
public class RoomsCatalogSO : ScriptableObject
{
    public List<GameObject> availableRooms;
}
