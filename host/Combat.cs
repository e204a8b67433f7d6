// What the boss-combat prefabs and assets would hold, built in code: the player and its skills.
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;

public static partial class Content
{
    public static List<BaseSkill> Skills()
    {
        return new List<BaseSkill>();
    }

    // The enemy AI graphs, one per hero class or enemy script, named as HeroGenerator looks them up.
    public static List<FSMGraph_SO> FSMs()
    {
        return new List<FSMGraph_SO>();
    }

    public static GameObject Player(GameObject root)
    {
        GameObject player = B.Go("Player", root, new Vector3(0, 0, -8));
        player.layer = PlayerLayer;
        player.AddComponent<CharacterController>();
        var controller = new RuntimeAnimatorController("Player");
        controller.AddState("Locomotion", 1f, true);
        B.Add<Animator>(player, "runtimeAnimatorController", controller);
        player.AddComponent<HeroFlashDamage>();
        Renderer("Model", player, new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f));
        GameObject weaponObject = B.Go("Weapon", player, new Vector3(0.5f, 1, 0.8f));
        BoxCollider blade = B.Add<BoxCollider>(weaponObject, "size", new Vector3(0.2f, 0.2f, 1.2f), "isTrigger", true);
        GameObject cameraObject = B.Go("PlayerCamera", root, new Vector3(0, 8, -16));
        cameraObject.tag = "MainCamera";
        cameraObject.transform.rotation = Quaternion.Euler(35, 0, 0);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CinemachineImpulseSource>();
        cameraObject.AddComponent<CameraShakeService>();
        Player p = player.AddComponent<Player>();
        B.Set(p, "weapon", B.Add<Weapon>(weaponObject, "myOwner", p, "damage", 20, "col", blade),
            "playerCamera", B.Add<PlayerCamera>(cameraObject, "target", player.transform),
            "lightAttackActions", new List<AttackAction>(), "parryAttackActions", new List<AttackAction>());
        return player;
    }
}
