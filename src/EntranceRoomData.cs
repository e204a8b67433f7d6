/*
 * Starts a wave from the entrance room. Spawn asks the hero group service to generate a group. If
 * none was generated, it spawns the group at the configured points. If one was, it spawns the
 * group at the room's own transform. It then plays the current wave's dialog, locks camera
 * movement and centres the camera on the room. It returns whether a new group was generated.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data of entrance room type. Mainly spawn positions
/// </summary>
public class EntranceRoomData : RoomData
{
    [SerializeField] private List<Transform> spawnPoints;

    public bool Spawn()
    {
        HeroGroupService heroGroupService = ServiceLocator.Instance.AccessService<HeroGroupService>();
        bool generatedNewGroup = heroGroupService.GenerateGroup();
        
        if (!generatedNewGroup)
            heroGroupService.SpawnGroup(spawnPoints);
        else 
            heroGroupService.SpawnGroup(new () { transform });
        
        DialogsService dialogService =
            ServiceLocator.Instance.AccessService<DialogsService>();

        GuildService guildService =
            ServiceLocator.Instance.AccessService<GuildService>();

        dialogService.PlayDialog(guildService.CurrentWave.dialog);

        CameraMovement.Instance.movementEnabled = false;
        CameraMovement.Instance.SetCameraPosition(transform.position);

        return generatedNewGroup;
    }
}
