/*
 * Drives the round cycle between an additively loaded builder scene and boss scene: both load
 * behind a loading bar, then their root objects are switched on and off for building, simulation
 * rounds, boss combat, defeat and respawn. Each transition pairs a TransitionsService fade with a
 * music crossfade and raises a GameEvents event that other services react to, such as GuildService
 * advancing waves and LevelService opening the skill tree on OnRoundEnd. roundStarted and
 * reloadingMap are the guards checked before starting a round, ending it and handling a loss.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public int CurrentRound => currentRound;
    int currentRound = 1;

    public bool RoundStarted => roundStarted;

    [SerializeField] string builderScene;
    [SerializeField] string bossScene;
    [SerializeField] int soulsOnLost;
    [SerializeField] GameObject loadingScreen;
    [SerializeField] RectTransform loadingBar;

    GameObject builderObject;
    GameObject bossObject;
    bool roundStarted;
    bool reloadingMap;

    [SerializeField] AudioSource builderMusic;
    [SerializeField] AudioSource simulationMusic;
    [SerializeField] AudioSource combatMusic;

    AudioSource currentMusic;

    [HideInInspector] public string tutorialToTrigger;
    [HideInInspector] public DialogSO afterRoundDialog;

    private void Awake()
    {
        // Set first so other components can reach the manager; LevelService waits for Instance
        // before subscribing.
        Instance = this;

        if (loadingBar != null)
        {
            // The bar starts at zero width and LoadComponents grows it as the scenes load.
            Vector2 size = loadingBar.sizeDelta;
            size.x = 0;
            loadingBar.sizeDelta = size;
        }

        if (loadingScreen != null)
            loadingScreen.SetActive(true);

        // Both scene names must be set for loading to start; otherwise the loading screen stays up
        // and no scene root objects are recorded.
        if (builderScene != "" && bossScene != "")
            StartCoroutine(LoadComponents(builderScene, bossScene));
    }

    IEnumerator CrossfadeMusic(AudioSource to, float duration)
    {
        float time = 0f;
        // With no track playing yet this start volume is never used, because every use of
        // currentMusic is behind a null check.
        float startVolumeFrom = currentMusic == null ? 1f : currentMusic.volume;
        float startVolumeTo = to.volume;

        if (!to.isPlaying)
            to.Play();

        while (time < duration)
        {
            // With duration 1 and half a second elapsed, t is 0.5: an old track at volume 1 drops
            // to 0.5 while a new track starting at 0 rises to 0.5.
            float t = time / duration;

            if (currentMusic != null)
                currentMusic.volume = Mathf.Lerp(startVolumeFrom, 0f, t);

            to.volume = Mathf.Lerp(startVolumeTo, 1f, t);

            time += Time.deltaTime;
            yield return null;
        }

        // The loop can stop with t just below 1, so the final volumes are set explicitly and the
        // old track is stopped before the new one becomes currentMusic.
        if (currentMusic != null)
        {
            currentMusic.volume = 0f;
            currentMusic.Stop();
        }

        to.volume = 1f;
        currentMusic = to;
    }

    IEnumerator LoadComponents(string builder, string boss)
    {
        // Unloads only when a previous load recorded root objects; on the first load from Awake
        // both are null.
        if (builderObject != null)
            SceneManager.UnloadSceneAsync(builder);
        if (bossObject != null)
            SceneManager.UnloadSceneAsync(boss);

        AsyncOperation builderLoad = SceneManager.LoadSceneAsync(builder, LoadSceneMode.Additive);
        AsyncOperation bossLoad = SceneManager.LoadSceneAsync(boss, LoadSceneMode.Additive);

        // The boss scene's activation is held back until the builder scene is done; Unity reports
        // progress of at most 0.9 for a load held this way.
        bossLoad.allowSceneActivation = false;

        while (!builderLoad.isDone || !bossLoad.isDone)
        {
            // The averaged progress maps onto a width from 0 to 1620; builder at 1 and boss held
            // at 0.9 give 0.95, a width of 1539.
            float progress = (builderLoad.progress + bossLoad.progress) / 2f;

            Vector2 size = loadingBar.sizeDelta;
            size.x = Mathf.Lerp(0f, 1620f, progress);
            loadingBar.sizeDelta = size;

            // Releasing activation lets bossLoad reach isDone, which is what ends the loop.
            if (builderLoad.isDone && bossLoad.progress >= 0.9f)
                bossLoad.allowSceneActivation = true;

            yield return null;
        }

        Scene loadedBuilderScene = SceneManager.GetSceneByName(builder);
        if (loadedBuilderScene.IsValid())
            builderObject = loadedBuilderScene.GetRootGameObjects()[0];

        Scene loadedBossScene = SceneManager.GetSceneByName(boss);
        if (loadedBossScene.IsValid())
        {
            bossObject = loadedBossScene.GetRootGameObjects()[0];
            // The boss scene stays hidden until StartBossCombat.
            bossObject.SetActive(false);
        }

        loadingScreen.SetActive(false);

        yield return CrossfadeMusic(builderMusic, 1f);
    }

    public void StartRound()
    {
        if (roundStarted) return;

        RoomGraphService roomGraphService = ServiceLocator.Instance.AccessService<RoomGraphService>();
        // RoomGraphService decides whether the current layout allows a round; if not, nothing
        // changes.
        if (!roomGraphService.CanStartRound())
        {
            Debug.Log("Round cannot be started");
            return;
        }

        // Slot effects are switched off for the round and switched back on in PostRound.
        foreach(RoomNode room in roomGraphService.Rooms)
            foreach(Slot slot in room.RoomData.slots)
                slot.SlotEffectState(false);

        roomGraphService.SetRoomsShader();
        roomGraphService.SetupSlots();

        BuildingUIService buildingUIService = ServiceLocator.Instance.AccessService<BuildingUIService>();
        ResourcesService resourcesService = ServiceLocator.Instance.AccessService<ResourcesService>();
        // Zeroed so EndRoundCoroutine reports only what this round earned.
        resourcesService.RestartGainedOnRound();

        buildingUIService.ChangePage(null);

        StartCoroutine(CrossfadeMusic(simulationMusic, 1f));
        
        // The flag is set after the event, so OnRoundStart handlers still read RoundStarted as
        // false.
        GameEvents<OnRoundStart>.Invoke(default);
        roundStarted = true;
    }

    public void EndRound()
    {
        if (!roundStarted) return;
        StartCoroutine(EndRoundCoroutine());
    }

    IEnumerator EndRoundCoroutine()
    {
        TransitionsService transitionsService = ServiceLocator.Instance.AccessService<TransitionsService>();
        yield return transitionsService.FadeOut();

        // While the screen is dark the builder view replaces the boss view and slots and camera
        // are reset.
        builderObject.SetActive(true);
        bossObject.SetActive(false);

        RoomGraphService roomGraphService = ServiceLocator.Instance.AccessService<RoomGraphService>();
        roomGraphService.RestartSlots();

        CameraMovement.Instance.movementEnabled = true;

        // The round number advances at the end of each round, here and in Respawn.
        currentRound++;

        BuildingUIService buildingUIService = ServiceLocator.Instance.AccessService<BuildingUIService>();
        buildingUIService.ChangePage("build_mode");

        yield return new WaitForSeconds(0.5f);

        yield return CrossfadeMusic(builderMusic, 1f);

        yield return transitionsService.FadeIn();

        // Cleared only after the fade-in, so StartRound is refused for the whole transition.
        roundStarted = false;

        ResourcesService resourcesService = ServiceLocator.Instance.AccessService<ResourcesService>();
        // With nothing gained the summary is skipped and PostRound runs at once; otherwise the
        // summary panel opens with this round's totals.
        if(resourcesService.goldGainedOnRound == 0 && resourcesService.soulsGainedOnRound == 0 && resourcesService.heroicSoulsGainedOnRound == 0)
            PostRound();
        else
            buildingUIService.OpenGainedInRound(resourcesService.goldGainedOnRound, resourcesService.soulsGainedOnRound, resourcesService.heroicSoulsGainedOnRound);

        // Zeroed only after the totals were handed to the panel.
        resourcesService.RestartGainedOnRound();
    }

    public void PostRound()
    {
        // OnRoundEnd runs first: GuildService drops the finished wave and LevelService may open
        // the skill tree, which sets tutorialToTrigger to "level_up" before it is checked below,
        // and GetNextWave then sees the wave after the one just played.
        GameEvents<OnRoundEnd>.Invoke(default);

        RoomGraphService roomGraphService = ServiceLocator.Instance.AccessService<RoomGraphService>();
        foreach (RoomNode room in roomGraphService.Rooms)
            foreach (Slot slot in room.RoomData.slots)
                slot.SlotEffectState(true);

        if(afterRoundDialog != null)
        {
            DialogsService dialogsService = ServiceLocator.Instance.AccessService<DialogsService>();
            dialogsService.PlayDialog(afterRoundDialog);
            // Cleared after playing so each assigned dialog plays once.
            afterRoundDialog = null;
        }

        // A pending tutorial takes priority; only when none is pending does a caravan wave start
        // the next round automatically.
        if(tutorialToTrigger != string.Empty)
        {
            TutorialService tutorialService = ServiceLocator.Instance.AccessService<TutorialService>();
            tutorialService.TryTriggerTutorial(tutorialToTrigger);
            tutorialToTrigger = string.Empty;
        }
        else
        {
            GuildService guildService = ServiceLocator.Instance.AccessService<GuildService>();
            if(guildService.GetNextWave().isCaravan)
                StartRound();
        }
    }

    public void StartBossCombat()
    {
        StartCoroutine(StartCombatCoroutine());
    }

    IEnumerator StartCombatCoroutine()
    {
        TransitionsService transitionsService = ServiceLocator.Instance.AccessService<TransitionsService>();
        // Music crossfades while the screen is dark, then the boss scene replaces the builder
        // scene before OnCombatStarted is raised.
        yield return transitionsService.FadeOut();

        yield return CrossfadeMusic(combatMusic, 1f);

        bossObject.SetActive(true);
        builderObject.SetActive(false);

        GameEvents<OnCombatStarted>.Invoke(default);

        yield return new WaitForSeconds(0.5f);

        yield return transitionsService.FadeIn();
    }

    public void OnRoundLost()
    {
        // Blocks a second defeat sequence while one is still running.
        if (reloadingMap) return;
        StartCoroutine(OnRoundLostCoroutine());
    }

    IEnumerator OnRoundLostCoroutine()
    {
        reloadingMap = true;

        TransitionsService transitionsService = ServiceLocator.Instance.AccessService<TransitionsService>();
        HeroGroupService heroGroupService = ServiceLocator.Instance.AccessService<HeroGroupService>();
        heroGroupService.ClearGroup();

        yield return transitionsService.FadeOut();

        heroGroupService.ClearGroup();

        GuildService guildService = ServiceLocator.Instance.AccessService<GuildService>();
        // The current guild goes back to the front of GuildService's queue and its current guild
        // becomes null, so the next OnRoundEnd draws that same guild again.
        guildService.DiscardCurrentGuild();
        
        GameEvents<OnCombatLost>.Invoke(default);

        yield return transitionsService.FadeIn();

        reloadingMap = false;
    }

    public void Respawn()
    {
        // Unlike EndRound there is no fade or wait, and OnRoundEnd is raised directly rather than
        // through PostRound, so slot effects, the after-round dialog and the tutorial check are
        // not run.
        bossObject.SetActive(false);
        builderObject.SetActive(true);

        ServiceLocator.Instance.AccessService<RoomGraphService>().RestartSlots();
        CameraMovement.Instance.movementEnabled = true;
        StartCoroutine(CrossfadeMusic(builderMusic, 1f));

        // GuildService reacts by drawing a guild, which after OnRoundLost is the one just
        // discarded.
        GameEvents<OnRoundEnd>.Invoke(default);

        currentRound++;
        roundStarted = false;
    }
}
