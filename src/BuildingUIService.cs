/*
 * Runs the build-phase screen: it switches which named page is visible, builds the shop once from
 * the rooms catalog and the components database, and shows the round gains and a yes/no dialog.
 * Awake wires the buttons and builds the shop, so the serialized references must be set before it
 * runs. Buying first puts the building state back in SelectMode, then into a placing mode:
 * PlaceMode for rooms, PlaceSlotsMode for units, traps and loot. The dialog holds one pending
 * action, which a page change, cancel or confirm clears.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The building screen: its pages (build_mode is the shop), the room-actions page, the gains panel
/// and the confirmation dialog.
/// </summary>
public class BuildingUIService : BaseService
{
    /// <summary>
    /// The move, sell and back buttons of the room-actions page, bound once and acting on whichever
    /// room was last handed in.
    /// </summary>
    [Serializable]
    public class RoomActionsPage
    {
        public Button moveButton;
        public Button sellButton;
        public Button backButton;

        private RoomActionsUI room;

        public void Init(BuildingUIService service)
        {
            // The room is read when clicked, not when wired, so these listeners follow every later
            // SetRoomActions call and do nothing while no room is set.
            moveButton.onClick.AddListener(() => { if (room != null) room.Move(); });
            sellButton.onClick.AddListener(() => { if (room != null) room.Sell(); });
            backButton.onClick.AddListener(() => service.ChangePage("build_mode"));
        }

        /// <summary>
        /// Move and sell are clickable only for a room that reports CanBeModified; null disables
        /// both, and back stays clickable.
        /// </summary>
        public void SetRoomActions(RoomActionsUI roomActions)
        {
            room = roomActions;
            bool modifiable = room != null && room.CanBeModified;
            moveButton.interactable = modifiable;
            sellButton.interactable = modifiable;
        }
    }

    [SerializeField] private List<UIPage> pages = new List<UIPage>();
    public RoomActionsPage roomActions;

    [Header("Shop")]
    [SerializeField] private RoomsCatalogSO roomsCatalog;
    [SerializeField] private ComponentsDatabaseSO componentsDatabase;
    [SerializeField] private Button shopButtonPrefab;
    [SerializeField] private Transform shopContainer;
    // One button per ShopFilter value, in the enum's order: All, Rooms, Units, Traps.
    [SerializeField] private List<Button> filterButtons = new List<Button>();
    /// <summary>
    /// The filter applied when the shop is built; SetShopFilter changes it later.
    /// </summary>
    [SerializeField] private ShopFilter shopFilter;
    [SerializeField] private Button startRoundButton;
    // On the smugglin_caravan page: the caravan leaves, which ends its round.
    [SerializeField] private Button leaveCaravanButton;

    [Header("Gained in round")]
    [SerializeField] private GameObject gainedPanel;
    [SerializeField] private TMP_Text goldGainedText;
    [SerializeField] private TMP_Text soulsGainedText;
    [SerializeField] private TMP_Text heroicSoulsGainedText;
    [SerializeField] private Button continueButton;

    [Header("Confirmation")]
    [SerializeField] private GameObject confirmationDialog;
    [SerializeField] private TMP_Text confirmationText;
    [SerializeField] private Button confirmButton;
    [SerializeField] private Button cancelButton;

    /// <summary>
    /// Every shop button with the category it is shown under, which SetShopFilter uses to show and
    /// hide them.
    /// </summary>
    private readonly List<(Button button, ShopFilter category)> shopEntries = new List<(Button, ShopFilter)>();
    /// <summary>
    /// The action the open dialog runs on confirm; null while no dialog is pending.
    /// </summary>
    private Action pendingConfirmation;

    private void Awake()
    {
        roomActions.Init(this);
        // Index i becomes the filter value, so button 0 selects All; copying it into filter gives
        // each lambda its own value, where capturing i would hand every button the final count.
        for (int i = 0; i < filterButtons.Count; i++)
        {
            ShopFilter filter = (ShopFilter)i;
            filterButtons[i].onClick.AddListener(() => SetShopFilter(filter));
        }
        // Both round buttons are optional and wired only when assigned.
        if (startRoundButton != null) startRoundButton.onClick.AddListener(() => GameManager.Instance.StartRound());
        if (leaveCaravanButton != null) leaveCaravanButton.onClick.AddListener(() =>
        {
            // The hero group is cleared before EndRound runs.
            ServiceLocator.Instance.AccessService<HeroGroupService>().ClearGroup();
            GameManager.Instance.EndRound();
        });
        continueButton.onClick.AddListener(() =>
        {
            gainedPanel.SetActive(false);
            GameManager.Instance.PostRound();
        });
        confirmButton.onClick.AddListener(Confirm);
        cancelButton.onClick.AddListener(CloseConfirmationDialog);

        // Panel and dialog start hidden whatever state the scene saved them in.
        gainedPanel.SetActive(false);
        confirmationDialog.SetActive(false);
        BuildShop();
    }

    /// <summary>
    /// Shows the page of that name and hides the others; null hides them all. A pending
    /// confirmation belongs to the page it was asked from, so it closes too.
    /// </summary>
    public void ChangePage(string pageName)
    {
        CloseConfirmationDialog();
        foreach (UIPage page in pages)
            page.page.SetActive(page.name == pageName);
    }

    /// <summary>
    /// Fills the three counts and shows the panel; it stays up until Continue hides it and calls
    /// PostRound.
    /// </summary>
    public void OpenGainedInRound(int gold, int souls, int heroicSouls)
    {
        goldGainedText.text = gold.ToString();
        soulsGainedText.text = souls.ToString();
        heroicSoulsGainedText.text = heroicSouls.ToString();
        gainedPanel.SetActive(true);
    }

    /// <summary>
    /// A second call replaces the message and pending action of a dialog still open, so only the
    /// latest action can run.
    /// </summary>
    public void OpenConfirmationDialog(string message, Action onConfirm)
    {
        confirmationText.text = message;
        pendingConfirmation = onConfirm;
        confirmationDialog.SetActive(true);
    }

    private void Confirm()
    {
        // Taken before closing, since closing clears it; running it last lets the action open a
        // new dialog that then stays open.
        Action action = pendingConfirmation;
        CloseConfirmationDialog();
        action?.Invoke();
    }

    private void CloseConfirmationDialog()
    {
        pendingConfirmation = null;
        confirmationDialog.SetActive(false);
    }

    /// <summary>
    /// An entry shows when the filter is All or equals its category; under Units a unit entry shows
    /// (Units == Units) while a loot entry, whose category is All, hides (Units != All).
    /// </summary>
    public void SetShopFilter(ShopFilter filter)
    {
        shopFilter = filter;
        foreach (var (button, category) in shopEntries)
            button.gameObject.SetActive(filter == ShopFilter.All || filter == category);
    }

    /// <summary>
    /// Entries are added in this order: rooms, units, traps, loot; the stored filter is applied
    /// last so the first view already matches it.
    /// </summary>
    private void BuildShop()
    {
        foreach (GameObject room in roomsCatalog.availableRooms)
        {
            PlaceableObject placeable = room.GetComponent<PlaceableObject>();
            // Labels read as the name and the buy price in souls, e.g. Name (30).
            AddShopEntry(room.name, $"{room.name} ({placeable.soulsOnBuy})", placeable.icon, ShopFilter.Rooms, () => BuyRoom(room));
        }
        foreach (SlotComponent unit in componentsDatabase.units)
            AddShopEntry(unit.name, $"{unit.displayName} ({unit.soulsOnBuy})", unit.img, ShopFilter.Units, () => BuySlotComponent(unit));
        foreach (SlotComponent trap in componentsDatabase.traps)
            AddShopEntry(trap.name, $"{trap.displayName} ({trap.soulsOnBuy})", trap.img, ShopFilter.Traps, () => BuySlotComponent(trap));
        // Loot has no filter of its own, so it is listed only under All.
        foreach (SlotComponent loot in componentsDatabase.loot)
            AddShopEntry(loot.name, $"{loot.displayName} ({loot.soulsOnBuy})", loot.img, ShopFilter.All, () => BuySlotComponent(loot));
        SetShopFilter(shopFilter);
    }

    /// <summary>
    /// Copies the button template into the container; the label is set only when the copy has a TMP
    /// text child, the sprite only when it has an Image and an icon is given.
    /// </summary>
    private void AddShopEntry(string entryName, string label, Sprite icon, ShopFilter category, Action onClick)
    {
        Button button = Instantiate(shopButtonPrefab, shopContainer);
        button.gameObject.name = entryName;
        TMP_Text labelText = button.GetComponentInChildren<TMP_Text>();
        if (labelText != null) labelText.text = label;
        Image image = button.GetComponent<Image>();
        if (image != null && icon != null) image.sprite = icon;
        button.onClick.AddListener(() => onClick());
        shopEntries.Add((button, category));
    }

    /// <summary>
    /// Holds a new copy of the room and enters PlaceMode with it; PlaceMode makes the next copy
    /// from currentPrefab after each purchase.
    /// </summary>
    private void BuyRoom(GameObject prefab)
    {
        BuildingStateService buildingState = ServiceLocator.Instance.AccessService<BuildingStateService>();
        // CreateObject would silently drop a second entrance; it is refused here, before anything
        // held is let go.
        if (prefab.GetComponent<PlaceableObject>().buildingType == BuildingType.Entrance
            && ServiceLocator.Instance.AccessService<RoomGraphService>().EntranceRoom != null)
        {
            // The error sound is the only result: no mode change and nothing created.
            buildingState.PlaySFX("error");
            return;
        }

        // Leaving the current mode first drops whatever is held, so PlaceMode's setup runs in full.
        if (buildingState.currentMode is not SelectMode) buildingState.SetMode(new SelectMode());

        // CreateObject runs while SelectMode is active, so the copy exists before PlaceMode is set
        // with the same prefab.
        BuildingSystem.Instance.CreateObject(prefab);
        buildingState.SetMode(new PlaceMode { currentPrefab = prefab });
    }

    /// <summary>
    /// Same order as BuyRoom: back to SelectMode, then the placing mode, which gets its component
    /// only after SetMode has made it current.
    /// </summary>
    private void BuySlotComponent(SlotComponent component)
    {
        BuildingStateService buildingState = ServiceLocator.Instance.AccessService<BuildingStateService>();
        if (buildingState.currentMode is not SelectMode) buildingState.SetMode(new SelectMode());

        PlaceSlotsMode placeSlotsMode = new PlaceSlotsMode();
        buildingState.SetMode(placeSlotsMode);
        placeSlotsMode.StartPlacingComponent(component);
    }
}
