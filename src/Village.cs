/*
 * A scene-wide singleton that lists registered core buildings and placed items; registering a core
 * building immediately shows or hides it by its unlock state and broadcasts "BuildingUnlocked" if
 * it is unlocked.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
public class Village : SingletonMonoBehaviour<Village> {

    /// <summary>
    /// Neither list checks for duplicates, so registering the same object twice adds it twice.
    /// </summary>
    public List<CoreBuilding> coreBuildingsRegistered = new List<CoreBuilding>();
    public List<PlacableItem> itemsPlaced = new List<PlacableItem>();

    protected override void OnAwake()
    {     
    }

    public void RegisterCoreBuilding(CoreBuilding building)
    {
        coreBuildingsRegistered.Add(building);
        UpdateUnlockState( building );
    }

    public void RegisterPlacedItem(PlacableItem item)
    {
        itemsPlaced.Add(item);
    }

    void UpdateUnlockState(Building building)
    {
        building.Show(building.IsUnlocked());
        if(building.IsUnlocked())
        {
            Messenger<Building>.Broadcast("BuildingUnlocked", building);
        }
    }
}
}
