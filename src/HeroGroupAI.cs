/*
 * Drives the hero group's room-by-room simulation as a state machine of ISimulationState objects.
 * A round-start event rebuilds the nav mesh and resets the explored rooms and current room to the
 * entrance. A later dialog-end event either starts the first DecidePathState or, for a caravan
 * round, switches to the caravan page. States move on through ChangeState or SetState, and both
 * run Enter and then start Execute as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroGroupAI : MonoBehaviour
{
    [HideInInspector] public List<RoomNode> exploredRooms = new List<RoomNode>();
    [HideInInspector] public RoomNode currentRoom;
    private ISimulationState currentState;

    private bool isCaravan;

    /// <summary>
    /// This is a percent chance, rolled in DecidePathState and set to zero when the AI starts or a
    /// camp begins.
    /// </summary>
    public float campingChance;
    public float campingIncrement = 5f;
    public float maxCampingChance = 50f;
    public float campingHealPercentage = 25f;

    private void OnEnable()
    {
        GameEvents<OnRoundStart>.Subscribe(SetupAI);
        StartCoroutine(WaitForDialogService());
    }

    /// <summary>
    /// Polls each frame until the dialog service is registered, since it may not exist yet when
    /// this component is enabled.
    /// </summary>
    private IEnumerator WaitForDialogService()
    {
        DialogsService dialogsService = null;
        while (dialogsService == null)
        {
            dialogsService = ServiceLocator.Instance.AccessService<DialogsService>();
            yield return null;
        }

        dialogsService.OnDialogEnded += StartAI;
    }

    private void OnDisable()
    {
        GameEvents<OnRoundStart>.Unsubscribe(SetupAI);

        var dialogsService = ServiceLocator.Instance.AccessService<DialogsService>();
        if (dialogsService != null)
            dialogsService.OnDialogEnded -= StartAI;
    }

    private void SetupAI()
    {
        var navMeshService = ServiceLocator.Instance.AccessService<NavMeshService>();
        navMeshService.Build();

        exploredRooms.Clear();
        var roomGraphService = ServiceLocator.Instance.AccessService<RoomGraphService>();
        var entranceRoom = roomGraphService.EntranceRoom;
        // The entrance's Spawn result decides whether this round is a caravan.
        isCaravan = entranceRoom.PlaceableObject.gameObject.GetComponent<EntranceRoomData>().Spawn();

        currentRoom = entranceRoom;
        exploredRooms.Add(currentRoom);
    }

    private void StartAI()
    {
        if (!GameManager.Instance.RoundStarted)
            return;

        if (!isCaravan)
        {
            ServiceLocator.Instance.AccessService<BuildingUIService>().ChangePage("simulation_mode");
            campingChance = 0f;
            currentRoom = ServiceLocator.Instance.AccessService<RoomGraphService>().EntranceRoom;
            if (!exploredRooms.Contains(currentRoom)) exploredRooms.Add(currentRoom);
            SetState(new DecidePathState());
            return;
        }

        ServiceLocator.Instance.AccessService<BuildingUIService>().ChangePage("smugglin_caravan");
    }

    public void ChangeState(ISimulationState newState)
    {
        // A request for a state of the same type is ignored. Unlike SetState, this path runs the
        // old state's Exit first.
        if (currentState.GetType() == newState.GetType())
            return;

        currentState?.Exit(this);
        currentState = newState;
        currentState.Enter(this);

        if (currentState != null)
            StartCoroutine(currentState.Execute(this));
    }

    public void SetState(ISimulationState newState)
    {
        currentState = newState;
        currentState.Enter(this);

        if (currentState != null)
            StartCoroutine(currentState.Execute(this));
    }
}
