/*
 * Builds the café map from a player's room data and keeps its layout queryable. Setup clears the
 * previous map, builds the grid, floors and walls, then places each station, facility and
 * decoration through Commit. Commit records the cells each piece takes in occupied and rebuilds
 * the grid flags. Path finding and placement checks read those flags and must wait until Setup has
 * run, since gridMap is null before. In edit mode, dropped pieces are committed again: new ones
 * are bought at once, moved or stored ones are queued in pendingEdits. Leaving edit mode sends the
 * queue, along with changed floors, walls and carpet, to the server.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using IsoTools;
using IsoTools.Physics;
using SimpleJSON;
using Spine.Unity;

/// <summary>
/// Builds the café from a player's room data (floors, walls, furniture, the special stations and the
/// street buildings) and keeps the grid that path finding and placement read. In edit mode it checks
/// and commits placements and collects the changes; leaving edit mode sends them to the server.
/// </summary>
public class MapController : MonoBehaviour
{
    /// <summary>
    /// Prefix under Resources for every prefab Spawn loads; the resource name is appended, e.g.
    /// "Prefabs/InGameObject/Floor".
    /// </summary>
    private const string PREFAB_PATH = "Prefabs/InGameObject/";
    /// <summary>
    /// The carpet gets this instance id. Commit never records cells for it and
    /// DecorationIsOutOfRangeOrIsOverLap returns false for it, so it neither blocks nor is blocked.
    /// </summary>
    private const int CARPET_INSTANCE_ID = -8;
    /// <summary>
    /// In SpawnDecoration, an id at or above this picks PetDecoration, but only when the name
    /// matched none of the prefixes checked before it.
    /// </summary>
    private const int PET_DECORATION_ID = 90000;
    /// <summary>
    /// Setup adds the food truck at this level or above: a level 8 player gets it, a level 7 one
    /// does not.
    /// </summary>
    private const int FOOD_TRUCK_LEVEL = 8;
    // Customers enter and leave through this cell on the open x = 0 side; nothing may be built on it.
    private const int DOOR_X = 0;
    /// <summary>
    /// Besides placement, SpawnTrash keeps this cell clear, and GetDoorNode returns it as the
    /// fallback for GetAvaiableNode.
    /// </summary>
    private const int DOOR_Y = 0;

    public MainScene mainScene;
    public FriendMainScene friendMainScene;
    /// <summary>
    /// Awake sets this when only friendMainScene is assigned. A visit scene gets trash instead of
    /// the street buildings, and SetEditMode does nothing in it.
    /// </summary>
    public bool isVisitScene;
    [HideInInspector] public UnitController unitController;
    [HideInInspector] public Transform sceneTransform;
    /// <summary>
    /// A carpet picked from storage waits here until it is dropped; -1 when none is pending.
    /// </summary>
    [HideInInspector] public int tempCarpetId = -1;
    /// <summary>
    /// Keyed by facility instance id. Commit adds only facilities whose instanceId is above 0,
    /// UpdateGridMap adds bound ones, and Store removes stored ones.
    /// </summary>
    [HideInInspector] public Dictionary<int, FacilityDecoration> dicFacility = new Dictionary<int, FacilityDecoration>();
    /// <summary>
    /// Filled only by SpawnTrash; Clear empties the list but the trash objects themselves are
    /// destroyed through spawned.
    /// </summary>
    [HideInInspector] public List<Trash> trashList = new List<Trash>();

    public bool isEditMode { get; private set; }
    public int maxX { get; private set; }
    public int maxY { get; private set; }
    /// <summary>
    /// Count of floor cells, and also the first cell number that occupied uses for the left wall.
    /// </summary>
    public int maxSize { get { return maxX * maxY; } }
    public Node[,] gridMap { get; private set; }

    public SupplierDecoration supplierDecoration { get; private set; }
    public InventoryDecoration inventoryDecoration { get; private set; }
    public AdvertisementDecoration advertisementDecoration { get; private set; }
    public RankingDecoration rankingDecoration { get; private set; }
    public FoodStreetDecoration foodStreetDecoration { get; private set; }
    public FoodTruckMissionDecoration foodTruckMissionDecoration { get; private set; }

    private FridgeDecoration fridgeDecoration;
    private MenuDecoration menuDecoration;
    /// <summary>
    /// The data Setup was given. Floor, wallpaper and station edits are written straight into it,
    /// and SaveEdits reads it back.
    /// </summary>
    private UserBaseData roomData;
    /// <summary>
    /// Floors are spawned untracked, so they live only here and Clear destroys them from this
    /// array.
    /// </summary>
    private Floor[,] floors;
    private Wall[] leftWalls = new Wall[0];
    private Wall[] rightWalls = new Wall[0];
    private Decoration carpet;
    /// <summary>
    /// Carpet id the server last had; SaveEdits sends roomData.carpetId only when it differs from
    /// this, then updates it.
    /// </summary>
    private int savedCarpetId;
    /// <summary>
    /// Objects spawned with track true. Clear destroys them; FreeTiles drops destroyed entries
    /// before tinting.
    /// </summary>
    private List<IsoGameObject> spawned = new List<IsoGameObject>();
    // Cells each placed object takes: floor cells are x * maxY + y, the left wall's come after them,
    // then the right wall's.
    private Dictionary<IsoGameObject, List<int>> occupied = new Dictionary<IsoGameObject, List<int>>();
    // Changes made in edit mode, latest state per object, sent when edit mode ends.
    private Dictionary<string, JSONNode> pendingEdits = new Dictionary<string, JSONNode>();
    /// <summary>
    /// Set by single floor or wallpaper edits and by a confirmed fill; makes SaveEdits upload all
    /// three room lists once.
    /// </summary>
    private bool roomChanged;
    // The room before a fill-all, kept until the player confirms or cancels it.
    private List<int>[] fillBackup;

    /// <summary>
    /// A scene with only the friend scene assigned is a visit. Units stay disabled until Setup has
    /// built a grid.
    /// </summary>
    void Awake()
    {
        if (friendMainScene != null && mainScene == null)
        {
            isVisitScene = true;
        }
        // Reuses a UnitController already on the object, or adds one.
        unitController = GetComponent<UnitController>();
        if (unitController == null)
        {
            unitController = gameObject.AddComponent<UnitController>();
        }
        // No customers until there is a map to walk on.
        unitController.enabled = false;
        if (sceneTransform == null)
        {
            // Spawned map objects are parented here; without an assigned transform the first iso
            // world is used.
            sceneTransform = IsoWorld.GetWorld(0).transform;
        }
    }

    #region Setup
    /// <summary>
    /// Null data leaves the current map as it is. The order matters: the grid must exist before the
    /// first Commit, because Commit ends in RefreshGrid, which walks gridMap.
    /// </summary>
    public void Setup(UserBaseData data)
    {
        if (data == null)
        {
            return;
        }
        // Clear also empties pendingEdits and the fill backup, so edits not yet saved are dropped
        // by a rebuild.
        Clear();
        roomData = data;
        maxX = data.maxX;
        maxY = data.maxY;
        // Any carpet waiting from storage is discarded, so SpawnCarpet falls back to
        // data.carpetId.
        tempCarpetId = -1;
        savedCarpetId = data.carpetId;
        gridMap = new Node[maxX, maxY];
        floors = new Floor[maxX, maxY];
        leftWalls = new Wall[maxX];
        rightWalls = new Wall[maxY];
        // Pad appends 1s to the player's own lists until they cover the room, e.g. 10 floor
        // entries for a 4 by 3 room get two more. This keeps every x * maxY + y index inside the
        // list.
        Pad(data.listFloorData, maxSize);
        Pad(data.listLWallData, maxX);
        Pad(data.listRWallData, maxY);

        for (int x = 0; x < maxX; x++)
        {
            for (int y = 0; y < maxY; y++)
            {
                gridMap[x, y] = new Node(x, y);
                floors[x, y] = Spawn<Floor>("Floor", false);
                // Floor index example: with maxY 3, cell (2, 1) is 2 * 3 + 1 = 7 in listFloorData.
                floors[x, y].Init(x * maxY + y, x, y, data.listFloorData[x * maxY + y]);
            }
        }
        // The left wall runs along y = maxY - 1, the right wall along x = maxX - 1.
        for (int x = 0; x < maxX; x++)
        {
            leftWalls[x] = Spawn<Wall>("Wall", false);
            leftWalls[x].Init(x, x, maxY - 1, WallDecorationDirection.Left, data.listLWallData[x]);
        }
        for (int y = 0; y < maxY; y++)
        {
            rightWalls[y] = Spawn<Wall>("Wall", false);
            rightWalls[y].Init(y, maxX - 1, y, WallDecorationDirection.Right, data.listRWallData[y]);
        }
        SpawnCarpet(data);

        // Station prefab names carry the level, e.g. a level 2 supplier loads "Supplier_2". Each
        // one is committed so its cells count as taken.
        supplierDecoration = Spawn<SupplierDecoration>("Supplier_" + data.supplierLv, true);
        supplierDecoration.Init((int)data.supplierPos.x, (int)data.supplierPos.y, data.supplierDirection);
        Commit(supplierDecoration, supplierDecoration.posX, supplierDecoration.posY);
        inventoryDecoration = Spawn<InventoryDecoration>("Inventory_" + data.inventoryLv, true);
        inventoryDecoration.Init((int)data.inventoryPos.x, (int)data.inventoryPos.y, data.inventoryDirection);
        Commit(inventoryDecoration, inventoryDecoration.posX, inventoryDecoration.posY);
        fridgeDecoration = Spawn<FridgeDecoration>("Fridge_" + data.fridgeLv, true);
        fridgeDecoration.Init((int)data.frigdePos.x, (int)data.frigdePos.y, data.fridgeDirection);
        Commit(fridgeDecoration, fridgeDecoration.posX, fridgeDecoration.posY);
        menuDecoration = Spawn<MenuDecoration>("Menu_" + data.menuLv, true);
        menuDecoration.Init((int)data.menuPos.x, (int)data.menuPos.y, (WallDecorationDirection)data.menuDirection);
        Commit(menuDecoration, menuDecoration.posX, menuDecoration.posY);

        // Only facilities not in storage are placed. ToList copies the filtered set before
        // spawning begins.
        foreach (FacilityInstanceData facility in data.listFacilityInstance.Where(f => !f.isInventory).ToList())
        {
            Decoration deco = SpawnDecoration(facility);
            Commit(deco, facility.x, facility.y);
        }
        // Entries without DecorationData are skipped. Floor, wallpaper and carpet types are not
        // spawned as pieces, since floors, walls and SpawnCarpet draw them.
        foreach (DecorationInstanceData instance in data.listDecorationInstance.Where(d => !d.isInventory && d.decoration != null).ToList())
        {
            DecorationData.DecorationType type = instance.decoration.type;
            if (type == DecorationData.DecorationType.kWallDecoration)
            {
                WallDecoration wallDeco = SpawnWallDecoration(instance);
                Commit(wallDeco, instance.x, instance.y);
            }
            else if (type != DecorationData.DecorationType.kFloor && type != DecorationData.DecorationType.kWallPaper && type != DecorationData.DecorationType.kCarpet)
            {
                Decoration deco = SpawnDecoration(instance);
                Commit(deco, instance.x, instance.y);
            }
        }
        // Pairing runs after every piece is committed, so each table can find any chair already on
        // the map.
        foreach (Table table in Placed<Table>())
        {
            TableFindChair(table);
        }

        if (isVisitScene)
        {
            SpawnTrash();
        }
        else
        {
            // The street outside the café.
            Spawn<TransactionDecoration>("TransactionDecoration", true).Init(-7, 1);
            // These street pieces are spawned but never committed, so they take no grid cells and
            // cannot block placements.
            advertisementDecoration = Spawn<AdvertisementDecoration>("AdvertisementDecoration", true);
            advertisementDecoration.Init(-7, 4);
            Spawn<DailyLuckyDrawDecoration>("DailyLuckyDrawDecoration", true).Init(-7, 7);
            rankingDecoration = Spawn<RankingDecoration>("RankingDecoration", true);
            rankingDecoration.Init(2, -6);
            foodStreetDecoration = Spawn<FoodStreetDecoration>("FoodStreetDecoration", true);
            foodStreetDecoration.Init(6, -6);
            if (data.level >= FOOD_TRUCK_LEVEL)
            {
                SpawnFoodTruckDecoration();
            }
        }

        // isEditMode is reset here because Clear does not change it.
        isEditMode = false;
        // Markers and pets that set themselves up as if editing go back to normal play.
        SimpleBroadcastEvent.SetEditMode(false);
        unitController.enabled = true;
        // Staff are created only after the units are enabled, and after every staff spot
        // decoration has been committed.
        CreateAllStaff();
    }

    /// <summary>
    /// Calling this again does nothing while the truck exists; Clear resets the field so a later
    /// Setup can spawn it anew.
    /// </summary>
    public void SpawnFoodTruckDecoration()
    {
        if (foodTruckMissionDecoration == null)
        {
            foodTruckMissionDecoration = Spawn<FoodTruckMissionDecoration>("FoodTruckMissionDecoration", true);
            foodTruckMissionDecoration.Init(10, -6);
        }
    }

    /// <summary>
    /// Leaving edit mode first sends any pending edits and hides the edit panel; Setup then clears
    /// the map and builds it again.
    /// </summary>
    public void FinishTutorialStepShop()
    {
        // The server now holds what the tutorial placed, so the map is rebuilt from the player's data.
        if (isEditMode)
        {
            SetEditMode(false, true);
        }
        Setup(Singleton<GameDataManager>.Instance.userData);
    }

    /// <summary>
    /// Safe on the first Setup: walls start as empty arrays and floors as null. The Unity null
    /// check skips objects already destroyed.
    /// </summary>
    private void Clear()
    {
        ClearUnits();
        foreach (IsoGameObject obj in spawned.Concat(leftWalls).Concat(rightWalls))
        {
            if (obj != null)
            {
                Destroy(obj.gameObject);
            }
        }
        if (floors != null)
        {
            foreach (Floor floor in floors)
            {
                if (floor != null)
                {
                    Destroy(floor.gameObject);
                }
            }
        }
        spawned.Clear();
        occupied.Clear();
        dicFacility.Clear();
        trashList.Clear();
        pendingEdits.Clear();
        roomChanged = false;
        fillBackup = null;
        carpet = null;
        foodTruckMissionDecoration = null;
    }

    /// <summary>
    /// Removes every unit and resets the count of customers waiting for food.
    /// </summary>
    private void ClearUnits()
    {
        unitController.ClearAllUnit();
        unitController.needFoodCustomerCount = 0;
    }

    /// <summary>
    /// Puts the active staff on the free staff spots (the supplier's and the staff-position
    /// decorations'), in slot order; in a friend's café the first ones carry the friend's help.
    /// </summary>
    private void CreateAllStaff()
    {
        // Supplier spots come first, then each staff position decoration's spot. Active staff go
        // in ascending slot key order, each to the first spot still available. The loop stops when
        // no spot is free, e.g. three spots and four staff leave the fourth uncreated. A staff
        // entry without staff data is skipped and takes no spot.
        ClearUnits();
        List<StaffPosition> spots = new List<StaffPosition>(supplierDecoration.GetStaffPositionList());
        spots.AddRange(GetStaffPosDecoList().Select(s => s.staffPosition));
        foreach (StaffInstanceData staff in roomData.dictActiveStaff.OrderBy(kv => kv.Key).Select(kv => kv.Value))
        {
            StaffPosition spot = spots.Find(s => s.available);
            if (spot == null)
            {
                break;
            }
            if (staff.staff == null)
            {
                continue;
            }
            spot.available = false;
            StaffPosDecoration staffPos = spot.deco as StaffPosDecoration;
            // A staff position decoration gives its own walk cell; supplier spots use the
            // supplier's.
            Node walkNode = staffPos != null ? staffPos.GetAvailableStaffWalkNode() : supplierDecoration.GetAvailableStaffWalkNode();
            unitController.CreateStaff(spot.mapX, spot.mapY, spot.direction, walkNode, staff);
        }
        if (isVisitScene)
        {
            FriendActionData action = FriendAction();
            // Take caps nothing: a help count larger than the staff list just marks every staff
            // member.
            int helpCount = action != null ? action.staffCount : 0;
            foreach (Staff staff in unitController.GetStaffList().Take(helpCount))
            {
                staff.AddCollectFriendPoint();
            }
        }
    }

    /// <summary>
    /// A friend's café gets litter to clean and stations to help, as many as the visit allows.
    /// </summary>
    private void SpawnTrash()
    {
        FriendActionData action = FriendAction();
        int trashCount = action != null ? action.rubbishCount : 0;
        // Candidate cells are walkable and off the door, shuffled by sorting on a random key. With
        // 5 rubbish allowed but only 3 free cells, 3 pieces of trash appear.
        List<Node> free = gridMap.Cast<Node>().Where(n => n.walkable && (n.x != DOOR_X || n.y != DOOR_Y)).OrderBy(n => Random.value).ToList();
        foreach (Node node in free.Take(trashCount))
        {
            Trash trash = Spawn<Trash>("Trash", true);
            trash.Init(node.x, node.y);
            trashList.Add(trash);
        }
        // With no friend loaded, or a friend id of -1, the café is the NPC's.
        bool npc = Singleton<GameDataManager>.Instance.tempUserData == null || Singleton<GameDataManager>.Instance.tempUserData.id == -1;
        double now = Singleton<GameDataManager>.Instance.serverTime;
        // In an NPC café every facility can be helped, up to the action's facilityCount. In a
        // friend's café only facilities whose production collect time is still after server time
        // qualify, and all of them get help.
        List<FacilityDecoration> helpable = npc ? dicFacility.Values.ToList()
            : dicFacility.Values.Where(f => f.facilityInstance.productionData != null && f.facilityInstance.productionData.collectTime > now).ToList();
        int helpCount = npc ? (action != null ? ((NpcFriendActionData)action).facilityCount : 0) : helpable.Count;
        foreach (FacilityDecoration facility in helpable.Take(helpCount))
        {
            facility.AddHelp();
        }
    }

    /// <summary>
    /// The NPC case returns the player's own NPC action data; a real friend's visit returns the
    /// action data loaded for that friend.
    /// </summary>
    private FriendActionData FriendAction()
    {
        GameDataManager gameData = Singleton<GameDataManager>.Instance;
        if (gameData.tempUserData == null || gameData.tempUserData.id == -1)
        {
            return gameData.userData.npcFriendActionData;
        }
        return gameData.tempFriendAction;
    }
    #endregion

    #region Spawning
    /// <summary>
    /// Spawn loads the prefab by name and casts the instance to T.
    /// </summary>
    private T Spawn<T>(string resourceName, bool track) where T : IsoGameObject
    {
        return (T)Spawn(resourceName, typeof(T), track);
    }

    /// <summary>
    /// Instantiates the map prefab of that name with its script. A prefab that comes without its iso
    /// parts (art not shipped) gets the default one-cell parts its type needs.
    /// </summary>
    private IsoGameObject Spawn(string resourceName, System.Type type, bool track)
    {
        // The parts are added to the loaded prefab object itself, so later spawns of the same name
        // find an IsoObject and skip this step.
        IsoGameObject prefab = (IsoGameObject)Resources.Load(PREFAB_PATH + resourceName, type);
        if (prefab.GetComponentInChildren<IsoObject>(true) == null)
        {
            AddIsoParts(prefab);
        }
        // The instance is renamed to the bare resource name. It copies the current edit flag, so a
        // piece spawned while editing starts in edit state.
        IsoGameObject obj = Instantiate(prefab, sceneTransform);
        obj.name = resourceName;
        obj.isEditMode = isEditMode;
        if (track)
        {
            spawned.Add(obj);
        }
        return obj;
    }

    /// <summary>
    /// Decorations get four named parts, wall decorations two, and any other type puts the iso
    /// parts on its root. Each part gets an IsoObject, a box collider and one "0,0" cell child.
    /// </summary>
    private static void AddIsoParts(IsoGameObject prefab)
    {
        string[] parts = prefab is Decoration ? new[] { "LeftTop", "RightTop", "LeftBottom", "RightBottom" }
            : prefab is WallDecoration ? new[] { "Left", "Right" } : new string[] { null };
        foreach (string part in parts)
        {
            Transform isoTransform = part == null ? prefab.transform : NewChild(prefab.transform, part);
            isoTransform.gameObject.AddComponent<IsoObject>();
            isoTransform.gameObject.AddComponent<IsoBoxCollider>();
            Transform cell = NewChild(isoTransform, "0,0");
            if (prefab is Table)
            {
                // Tables also get a "Recipe" sprite child under each cell.
                NewChild(cell, "Recipe").gameObject.AddComponent<SpriteRenderer>();
            }
            if (prefab is SupplierDecoration)
            {
                // Two staff spots, one for each slot on duty.
                NewChild(cell, "Staff_" + part);
                NewChild(cell, "Staff_" + part);
            }
        }
        // A pet decoration gets an extra "Pet" child with its own iso parts, a sorting group and
        // an animated "Body".
        if (prefab is PetDecoration)
        {
            Transform pet = NewChild(prefab.transform, "Pet");
            pet.gameObject.AddComponent<IsoObject>();
            pet.gameObject.AddComponent<IsoBoxCollider>();
            pet.gameObject.AddComponent<SortingGroup>();
            NewChild(pet, "Body").gameObject.AddComponent<SkeletonAnimation>();
        }
    }

    /// <summary>
    /// SetParent with false keeps the new child at the parent's local origin.
    /// </summary>
    private static Transform NewChild(Transform parent, string name)
    {
        Transform child = new GameObject(name).transform;
        child.SetParent(parent, false);
        return child;
    }

    /// <summary>
    /// A new piece from the shop (instance -1, bought when dropped), in the middle of the room.
    /// </summary>
    public Decoration SpawnDecoration(string resourceName, int id)
    {
        return SpawnDecoration(resourceName, id, maxX / 2, maxY / 2, DecorationDirection.None, null);
    }

    /// <summary>
    /// The tutorial's pieces, named like "Table_30001", at a given cell.
    /// </summary>
    public Decoration SpawnDecoration(string resourceName, int x, int y, DecorationDirection dir, bool movable, bool storable)
    {
        int id;
        int.TryParse(resourceName.Substring(resourceName.LastIndexOf('_') + 1), out id);
        return SpawnDecoration(resourceName, id, x, y, dir, null);
    }

    public Decoration SpawnDecoration(FacilityInstanceData instance)
    {
        // Without FacilityData the prefab name is built from the id, e.g. "Facility_12".
        string name = instance.facility != null ? instance.facility.GetResourcesName() : "Facility_" + instance.facilityId;
        return SpawnDecoration(name, instance.facilityId, instance.x, instance.y, instance.direction, instance);
    }

    public Decoration SpawnDecoration(DecorationInstanceData instance)
    {
        // Returns null when the DecorationData is missing; UpdateGridMap checks for this before it
        // calls.
        if (instance.decoration == null)
        {
            return null;
        }
        return SpawnDecoration(instance.decoration.GetResourcesName(), instance.decorationId, instance.x, instance.y, instance.direction, instance);
    }

    private Decoration SpawnDecoration(string resourceName, int id, int x, int y, DecorationDirection dir, BaseData instance)
    {
        // The first matching prefix wins, so "Table_90001" becomes a Table even though its id
        // reaches the pet range. "Deco_90001" with id 90001 would become a PetDecoration.
        System.Type type = resourceName.StartsWith("Facility_") ? typeof(FacilityDecoration)
            : resourceName.StartsWith("Table_") ? typeof(Table)
            : resourceName.StartsWith("Chair_") ? typeof(Chair)
            : resourceName.StartsWith("StaffPos") ? typeof(StaffPosDecoration)
            : id >= PET_DECORATION_ID ? typeof(PetDecoration) : typeof(Decoration);
        Decoration deco = (Decoration)Spawn(resourceName, type, true);
        deco.id = id;
        FacilityDecoration facility = deco as FacilityDecoration;
        DecorationInstanceData decoInstance = instance as DecorationInstanceData;
        if (facility == null && decoInstance == null)
        {
            // Not bought yet: a stand-in record (instance id -1) so it reads as new and unbought.
            decoInstance = new DecorationInstanceData { decorationId = id, x = x, y = y, direction = dir, collectTime = -1 };
        }
        // A facility with a record is set up from it; one from the shop or tutorial gets just its
        // cell and direction.
        if (facility != null)
        {
            if (instance != null)
            {
                facility.Init((FacilityInstanceData)instance);
            }
            else
            {
                facility.Init(x, y, dir);
            }
        }
        else if (deco is StaffPosDecoration)
        {
            ((StaffPosDecoration)deco).Init(decoInstance);
            // The position Init stored is applied again through SetPosition.
            deco.SetPosition(deco.posX, deco.posY, deco.currentDirection);
        }
        else if (deco is PetDecoration)
        {
            ((PetDecoration)deco).Init(decoInstance);
        }
        else
        {
            deco.Init(decoInstance);
        }
        return deco;
    }

    /// <summary>
    /// Floor tiles are untracked: Clear, FreeTiles and SetDecorationColliderActive never reach
    /// them, and they take no cells. They start at the middle cell.
    /// </summary>
    public FloorTile SpawnFloorTile(string resourceName, int id)
    {
        FloorTile tile = Spawn<FloorTile>(resourceName, false);
        tile.id = id;
        tile.Init(maxX / 2, maxY / 2);
        return tile;
    }

    public Wallpaper SpawnWallpaper(string resourceName, int id)
    {
        Wallpaper wallpaper = Spawn<Wallpaper>(resourceName, false);
        wallpaper.id = id;
        // New wallpaper starts on the left wall, x = maxX / 2, y = maxY - 1.
        wallpaper.Init(maxX / 2, maxY - 1, WallDecorationDirection.Left);
        return wallpaper;
    }

    public WallDecoration SpawnWallDecoration(string resourceName, int id)
    {
        // Wall decorations are tracked, so they are tinted, get colliders toggled and are
        // destroyed by Clear.
        WallDecoration wallDeco = Spawn<WallDecoration>(resourceName, true);
        wallDeco.id = id;
        wallDeco.Init(maxX / 2, maxY - 1, WallDecorationDirection.Left);
        return wallDeco;
    }

    public WallDecoration SpawnWallDecoration(DecorationInstanceData instance)
    {
        WallDecoration wallDeco = Spawn<WallDecoration>(instance.decoration.GetResourcesName(), true);
        wallDeco.id = instance.decorationId;
        wallDeco.Init(instance);
        return wallDeco;
    }

    /// <summary>
    /// Replaces the carpet with the one waiting in tempCarpetId, or the saved one; none for id 0.
    /// </summary>
    public Decoration SpawnCarpet(UserBaseData data)
    {
        if (carpet != null)
        {
            Destroy(carpet.gameObject);
        }
        int id = tempCarpetId != -1 ? tempCarpetId : data.carpetId;
        if (id <= 0)
        {
            return carpet = null;
        }
        carpet = Spawn<Decoration>("Carpet_" + id, true);
        carpet.id = id;
        carpet.Init(0, 0, DecorationDirection.None, false, false);
        carpet.instanceId = CARPET_INSTANCE_ID;
        carpet.SetLowestSpriteSortingOrder();
        return carpet;
    }
    #endregion

    #region Grid and path finding
    /// <summary>
    /// No range check: a cell outside 0 to maxX - 1 or 0 to maxY - 1 throws.
    /// </summary>
    public Node GetGridMapNode(int x, int y)
    {
        return gridMap[x, y];
    }

    /// <summary>
    /// 0 for a free cell, 1 for a taken one, -1 outside the room.
    /// </summary>
    public int GetGridMapIndex(int x, int y)
    {
        return InRange(x, y) ? gridMap[x, y].index : -1;
    }

    /// <summary>
    /// The four cells beside node, taken from grid (the map itself when null).
    /// </summary>
    public List<Node> GetNeighboursNode(Node node, Node[,] grid = null)
    {
        Node[,] source = grid ?? gridMap;
        List<Node> neighbours = new List<Node>();
        int[] dx = { 1, -1, 0, 0 };
        int[] dy = { 0, 0, 1, -1 };
        for (int i = 0; source != null && i < 4; i++)
        {
            if (InRange(node.x + dx[i], node.y + dy[i]))
            {
                neighbours.Add(source[node.x + dx[i], node.y + dy[i]]);
            }
        }
        return neighbours;
    }

    /// <summary>
    /// Path cost between cells: 10 per step, units walk along x and y only.
    /// </summary>
    public int GetDistance(Node a, Node b)
    {
        return 10 * (Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y));
    }

    /// <summary>
    /// True when target is start's own cell or a free cell reachable from it over free cells.
    /// </summary>
    public bool CheckCanWalk(Node start, Node target)
    {
        if (start == null || target == null)
        {
            return false;
        }
        return (start.x == target.x && start.y == target.y) || Reachable(start.x, start.y).Exists(n => n.x == target.x && n.y == target.y);
    }

    /// <summary>
    /// Breadth-first search from (x, y) over walkable cells. The start is marked seen but is not
    /// added to the result, and it need not be walkable itself. Returns an empty list before Setup
    /// or for a start outside the room.
    /// </summary>
    private List<Node> Reachable(int x, int y)
    {
        List<Node> found = new List<Node>();
        if (gridMap == null || !InRange(x, y))
        {
            return found;
        }
        HashSet<Node> seen = new HashSet<Node> { gridMap[x, y] };
        Queue<Node> queue = new Queue<Node>();
        queue.Enqueue(gridMap[x, y]);
        while (queue.Count > 0)
        {
            foreach (Node next in GetNeighboursNode(queue.Dequeue()))
            {
                // seen.Add returns false for a cell already seen, so each cell is queued at most
                // once.
                if (next.walkable && seen.Add(next))
                {
                    found.Add(next);
                    queue.Enqueue(next);
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Null before Setup.
    /// </summary>
    public Node GetDoorNode()
    {
        return gridMap != null ? gridMap[DOOR_X, DOOR_Y] : null;
    }

    /// <summary>
    /// A random free cell that can be walked to from (x, y); the door when there is none.
    /// </summary>
    public Node GetAvaiableNode(int x, int y)
    {
        // A start walled in on all four sides reaches nothing, so the door is returned.
        List<Node> nodes = Reachable(x, y);
        return nodes.Count > 0 ? nodes[Random.Range(0, nodes.Count)] : GetDoorNode();
    }

    /// <summary>
    /// A random free chair that has a table and a free cell beside it that the door leads to.
    /// </summary>
    public Chair GetAvaiableChair()
    {
        // Only chairs recorded in occupied are considered, so street pieces and uncommitted
        // objects never qualify.
        List<Chair> chairs = Placed<Chair>().FindAll(c => c.availableToSit && c.GetTable() != null && c.GetAvailableSitNode() != null);
        return chairs.Count > 0 ? chairs[Random.Range(0, chairs.Count)] : null;
    }

    public List<StaffPosDecoration> GetStaffPosDecoList()
    {
        return Placed<StaffPosDecoration>();
    }

    /// <summary>
    /// The Unity null check drops entries whose objects were destroyed but not yet removed.
    /// </summary>
    private List<T> Placed<T>() where T : IsoGameObject
    {
        return occupied.Keys.OfType<T>().Where(o => o != null).ToList();
    }

    private bool InRange(int x, int y)
    {
        return x >= 0 && y >= 0 && x < maxX && y < maxY;
    }

    /// <summary>
    /// Floor cells are x * maxY + y; left wall cells are maxSize + x; right wall cells are maxSize
    /// + maxX + y. With a 4 by 3 room: floor (2, 1) is 7, left wall x 2 is 14, right wall y 1 is
    /// 17.
    /// </summary>
    private List<int> Cells(IsoGameObject obj, List<CoordinateNode> coordinates)
    {
        WallDecoration wallDeco = obj as WallDecoration;
        return coordinates.Select(c => wallDeco == null ? c.x * maxY + c.y
            : wallDeco.currentDirection == WallDecorationDirection.Left ? maxSize + c.x : maxSize + maxX + c.y).ToList();
    }

    private bool Overlaps(IsoGameObject obj, List<int> cells)
    {
        // The piece's own entry is skipped, so moving onto part of its old cells is not an
        // overlap.
        return occupied.Any(kv => kv.Key != obj && kv.Key != null && kv.Value.Exists(cells.Contains));
    }

    /// <summary>
    /// Destroyed keys are dropped first. Every node is then reset to 0 and each floor cell in use
    /// is set to 1; wall cells, at maxSize and above, never touch the grid. Cell 7 with maxY 3 maps
    /// back to (7 / 3, 7 % 3) = (2, 1).
    /// </summary>
    private void RefreshGrid()
    {
        foreach (IsoGameObject gone in occupied.Keys.Where(o => o == null).ToList())
        {
            occupied.Remove(gone);
        }
        foreach (Node node in gridMap)
        {
            node.index = 0;
        }
        foreach (int cell in occupied.Values.SelectMany(c => c).Where(c => c < maxSize))
        {
            gridMap[cell / maxY, cell % maxY].index = 1;
        }
    }
    #endregion

    #region Edit mode
    /// <summary>
    /// Entering edit mode sends the units away; leaving it saves the changes and brings the staff
    /// back. showUI also slides Main's edit panel in or out.
    /// </summary>
    public void SetEditMode(bool edit, bool showUI)
    {
        // A visit scene never enters edit mode.
        if (isVisitScene)
        {
            return;
        }
        // The panel follows showUI even when the mode does not change.
        if (showUI && mainScene != null)
        {
            mainScene.SetEditMode(edit);
        }
        if (edit == isEditMode)
        {
            return;
        }
        // This runs before the flag flips, so a held piece returns while everything is still in
        // edit state.
        if (!edit && mainScene != null && mainScene.inputController != null)
        {
            // Whatever is still held goes back where it came from.
            mainScene.inputController.Cancel(null);
        }
        isEditMode = edit;
        // Inactive objects are included, so hidden pieces also get the new flag.
        foreach (IsoGameObject obj in sceneTransform.GetComponentsInChildren<IsoGameObject>(true))
        {
            obj.isEditMode = edit;
        }
        // Before Setup floors is null, and the loop runs over an empty array.
        foreach (Floor floor in floors ?? new Floor[0, 0])
        {
            floor.InEditMode(edit);
        }
        // Entering clears units. Leaving saves first and then recreates staff, so staff stand on
        // the spots where the pieces ended up.
        if (edit)
        {
            ClearUnits();
        }
        SimpleBroadcastEvent.SetEditMode(edit);
        if (!edit)
        {
            SaveEdits();
            CreateAllStaff();
        }
    }

    public void FreezeAllUnit(bool freeze)
    {
        unitController.FreezeAllUnit(freeze);
    }

    /// <summary>
    /// True when a floor piece at these cells would leave the room, stand on the door or overlap
    /// another piece (its own old cells do not count).
    /// </summary>
    public bool DecorationIsOutOfRangeOrIsOverLap(IsoGameObject obj, List<CoordinateNode> coordinates)
    {
        // The carpet is never blocked, whatever its coordinates.
        if (obj.instanceId == CARPET_INSTANCE_ID)
        {
            return false;
        }
        // Leaving the room or touching the door blocks at once. Otherwise, since wall cells are
        // numbered from maxSize up, only floor pieces can clash here.
        if (coordinates.Exists(c => !InRange(c.x, c.y) || (c.x == DOOR_X && c.y == DOOR_Y)))
        {
            return true;
        }
        return Overlaps(obj, Cells(obj, coordinates));
    }

    /// <summary>
    /// True when a wall piece at these cells would leave its wall or overlap another wall piece.
    /// </summary>
    public bool WallDecorationIsOutOfRangeOrIsOverLap(IsoGameObject obj, List<CoordinateNode> coordinates)
    {
        // A left wall piece must stay on y = maxY - 1 and a right one on x = maxX - 1. With maxY
        // 6, a left piece at (3, 5) fits and one at (3, 4) is blocked.
        bool left = ((WallDecoration)obj).currentDirection == WallDecorationDirection.Left;
        if (coordinates.Exists(c => !InRange(c.x, c.y) || (left ? c.y != maxY - 1 : c.x != maxX - 1)))
        {
            return true;
        }
        return Overlaps(obj, Cells(obj, coordinates));
    }

    /// <summary>
    /// Shows where the held piece would go: green cells when it fits, red when not; ending edit mode
    /// is blocked while it does not fit.
    /// </summary>
    public void CheckDecorationPoision(IsoGameObject obj, int x, int y)
    {
        // The previous preview is cleared first, so only the current cells stay tinted.
        FreeTiles();
        List<CoordinateNode> coordinates = obj.PreviewCoordinates(x, y);
        WallDecoration wallDeco = obj as WallDecoration;
        bool blocked = wallDeco != null ? WallDecorationIsOutOfRangeOrIsOverLap(obj, coordinates) : DecorationIsOutOfRangeOrIsOverLap(obj, coordinates);
        // Off-wall or out-of-room cells are not painted, but they have already made blocked true.
        foreach (CoordinateNode c in coordinates)
        {
            if (wallDeco != null)
            {
                Wall wall = WallAt(wallDeco.currentDirection, c.x, c.y);
                if (wall != null)
                {
                    if (blocked) wall.Block(); else wall.Preview();
                }
            }
            else if (InRange(c.x, c.y))
            {
                if (blocked) floors[c.x, c.y].Block(); else floors[c.x, c.y].Preview();
            }
        }
        // Unblocked clears any earlier red tint on the piece.
        Tint(obj, blocked);
        if (mainScene != null)
        {
            mainScene.SetEditModeButtonActive(!blocked);
        }
    }

    /// <summary>
    /// A floor tile or wallpaper covers one cell and is never blocked, so only a preview is shown;
    /// an off-wall or off-room cell shows nothing.
    /// </summary>
    public void CheckWallpaperFloorTilePoision(IsoGameObject obj, int x, int y)
    {
        FreeTiles();
        if (obj is Wallpaper)
        {
            Wall wall = WallAt(((Wallpaper)obj).currentDirection, x, y);
            if (wall != null)
            {
                wall.Preview();
            }
        }
        else if (InRange(x, y))
        {
            floors[x, y].Preview();
        }
    }

    /// <summary>
    /// Clears every preview and re-enables ending edit mode.
    /// </summary>
    public void FreeAll()
    {
        FreeTiles();
        if (mainScene != null)
        {
            mainScene.SetEditModeButtonActive(true);
        }
    }

    private void FreeTiles()
    {
        // Destroyed entries are removed first so Tint never reaches them.
        spawned.RemoveAll(o => o == null);
        if (floors != null)
        {
            foreach (Floor floor in floors)
            {
                floor.Free();
            }
        }
        foreach (Wall wall in leftWalls.Concat(rightWalls))
        {
            wall.Free();
        }
        foreach (IsoGameObject obj in spawned)
        {
            Tint(obj, false);
        }
    }

    /// <summary>
    /// Only Decoration and WallDecoration have tints; other types are left as they are.
    /// </summary>
    private static void Tint(IsoGameObject obj, bool blocked)
    {
        if (obj is Decoration)
        {
            if (blocked) ((Decoration)obj).Block(); else ((Decoration)obj).Free();
        }
        else if (obj is WallDecoration)
        {
            if (blocked) ((WallDecoration)obj).Block(); else ((WallDecoration)obj).Free();
        }
    }

    /// <summary>
    /// Returns null for any cell not on the given wall's line or outside it.
    /// </summary>
    private Wall WallAt(WallDecorationDirection dir, int x, int y)
    {
        if (dir == WallDecorationDirection.Left)
        {
            return y == maxY - 1 && x >= 0 && x < maxX ? leftWalls[x] : null;
        }
        return x == maxX - 1 && y >= 0 && y < maxY ? rightWalls[y] : null;
    }

    /// <summary>
    /// While a floor tile or wallpaper is held, taps go through the furniture to the room.
    /// </summary>
    public void SetDecorationColliderActive(bool active)
    {
        // Only tracked objects are toggled, inactive children included; floors and walls keep
        // their colliders.
        foreach (IsoGameObject obj in spawned.Where(o => o != null))
        {
            foreach (IsoBoxCollider boxCollider in obj.GetComponentsInChildren<IsoBoxCollider>(true))
            {
                boxCollider.enabled = active;
            }
        }
    }

    /// <summary>
    /// Places the held piece where it was dropped: a new one is bought there, a moved one is
    /// remembered for saving.
    /// </summary>
    public void DropIsoGameObject(IsoGameObject obj)
    {
        // Commit uses the cell where the piece is held and runs before buying or recording, so its
        // cells are taken and the grid refreshed first.
        Commit(obj, obj.mainObjPosX, obj.mainObjPosY);
        if (obj is Decoration)
        {
            ((Decoration)obj).getFromInventory = false;
        }
        else if (obj is WallDecoration)
        {
            ((WallDecoration)obj).getFromInventory = false;
        }
        // An instance id of -1 means the piece has no record on the server yet.
        if (obj.instanceId == -1)
        {
            Buy(obj);
        }
        else
        {
            RecordEdit(obj, false);
        }
        FreeAll();
    }

    /// <summary>
    /// The tutorial's pieces are placed without buying; the server gives them when the step ends.
    /// </summary>
    public void TutorialDropIsoGameObject(IsoGameObject obj)
    {
        // No Buy and no RecordEdit: nothing is sent for tutorial pieces.
        Commit(obj, obj.mainObjPosX, obj.mainObjPosY);
        PairAndFree(obj);
    }

    public void ReturnToOldPosition(IsoGameObject obj)
    {
        Decoration deco = obj as Decoration;
        WallDecoration wallDeco = obj as WallDecoration;
        if (deco != null)
        {
            // A rotated piece goes back to its direction before rotating, at its last committed
            // cell.
            SetDecorationPosition(deco, deco.posX, deco.posY, deco.hasRotated ? deco.lastDirection : deco.currentDirection);
        }
        else if (wallDeco != null)
        {
            wallDeco.SetPosition(wallDeco.posX, wallDeco.posY, wallDeco.hasRotated ? wallDeco.lastDirection : wallDeco.currentDirection);
        }
        // Recommitting refreshes its cells and the grid.
        Commit(obj, obj.posX, obj.posY);
        PairAndFree(obj);
    }

    /// <summary>
    /// Puts a placed piece back into storage.
    /// </summary>
    public void Store(IsoGameObject obj)
    {
        FacilityDecoration facility = obj as FacilityDecoration;
        Decoration deco = obj as Decoration;
        WallDecoration wallDeco = obj as WallDecoration;
        // A facility without a record, a wall decoration without one, or any other type is left
        // placed and nothing is recorded.
        if (facility != null && facility.facilityInstance != null)
        {
            facility.facilityInstance.isInventory = true;
            dicFacility.Remove(facility.instanceId);
        }
        else if (facility == null && deco != null && deco.decorationInstance != null)
        {
            deco.decorationInstance.isInventory = true;
        }
        else if (wallDeco != null && wallDeco.decorationInstance != null)
        {
            wallDeco.decorationInstance.isInventory = true;
        }
        else
        {
            return;
        }
        // The edit is recorded while the object still exists to read its position. Its cells are
        // then freed before it is destroyed.
        RecordEdit(obj, true);
        occupied.Remove(obj);
        spawned.Remove(obj);
        RefreshGrid();
        Destroy(obj.gameObject);
        FreeAll();
    }

    /// <summary>
    /// A stored piece that is sold takes its pending change with it.
    /// </summary>
    public void RemoveTempEditByInstanceId(int instanceId)
    {
        // Both key forms are removed because the caller does not say the type; removing a missing
        // key does nothing.
        pendingEdits.Remove("facility:" + instanceId);
        pendingEdits.Remove("decoration:" + instanceId);
    }

    /// <summary>
    /// A table or chair just put down pairs with a free partner beside it; then nothing is held.
    /// </summary>
    private void PairAndFree(IsoGameObject obj)
    {
        // Pairing is tried for tables and chairs only; other pieces go straight to FreeAll.
        if (obj is Table)
        {
            TableFindChair((Table)obj);
        }
        else if (obj is Chair)
        {
            ChairFindTable((Chair)obj);
        }
        FreeAll();
    }

    /// <summary>
    /// Pairs the table with a free chair beside it.
    /// </summary>
    public void TableFindChair(Table table)
    {
        // Cells come from the held position. The first chair without a table that sits beside the
        // table is paired both ways; a table with no free chair beside it is left as it is.
        List<CoordinateNode> cells = table.PreviewCoordinates(table.mainObjPosX, table.mainObjPosY);
        Chair chair = Placed<Chair>().Find(c => c.GetTable() == null && Beside(cells, c.GetCurrentCoordinates()));
        if (chair != null)
        {
            table.SetChair(chair);
            chair.SetTable(table);
        }
    }

    /// <summary>
    /// Pairs the chair with a free table beside it.
    /// </summary>
    public void ChairFindTable(Chair chair)
    {
        // Mirrors TableFindChair: the first table without a chair that sits beside the chair is
        // paired both ways.
        List<CoordinateNode> cells = chair.PreviewCoordinates(chair.mainObjPosX, chair.mainObjPosY);
        Table table = Placed<Table>().Find(t => t.GetChair() == null && Beside(cells, t.GetCurrentCoordinates()));
        if (table != null)
        {
            table.SetChair(chair);
            chair.SetTable(table);
        }
    }

    private static bool Beside(List<CoordinateNode> a, List<CoordinateNode> b)
    {
        // Side contact only: (2, 3) and (2, 4) are 1 apart and count, while the diagonal (2, 3)
        // and (3, 4) are 2 apart and do not.
        return a.Exists(p => b.Exists(q => Mathf.Abs(p.x - q.x) + Mathf.Abs(p.y - q.y) == 1));
    }

    private void Commit(IsoGameObject obj, int x, int y)
    {
        Decoration deco = obj as Decoration;
        WallDecoration wallDeco = obj as WallDecoration;
        if (deco != null)
        {
            SetDecorationPosition(deco, x, y, deco.currentDirection);
        }
        else if (wallDeco != null)
        {
            wallDeco.SetPosition(x, y, wallDeco.currentDirection);
        }
        if (obj.instanceId != CARPET_INSTANCE_ID)
        {
            // The indexer replaces any earlier entry, so committing a piece again updates its
            // cells rather than adding more.
            occupied[obj] = Cells(obj, obj.GetCurrentCoordinates());
        }
        if (obj is FacilityDecoration && obj.instanceId > 0)
        {
            // Unbought facilities, with instanceId -1, stay out of dicFacility until UpdateGridMap
            // binds them.
            dicFacility[obj.instanceId] = (FacilityDecoration)obj;
        }
        RefreshGrid();
    }

    private static void SetDecorationPosition(Decoration deco, int x, int y, DecorationDirection dir)
    {
        // FacilityDecoration hides SetPosition to move its own record too.
        if (deco is FacilityDecoration)
        {
            ((FacilityDecoration)deco).SetPosition(x, y, dir);
        }
        else
        {
            deco.SetPosition(x, y, dir);
        }
    }

    /// <summary>
    /// Binds a bought facility's new record to the piece dropped for it (or places it when none waits).
    /// </summary>
    public void UpdateGridMap(FacilityInstanceData instance)
    {
        // A facility record in storage has nothing on the map to bind.
        if (instance.isInventory)
        {
            return;
        }
        // The unbought piece is matched by facility id and cell; two identical pieces bought on
        // different cells each find their own.
        FacilityDecoration facility = Placed<FacilityDecoration>().Find(f => f.instanceId == -1 && f.id == instance.facilityId && f.posX == instance.x && f.posY == instance.y);
        if (facility == null)
        {
            // No piece waits for it, so one is spawned from the record and committed.
            Commit(SpawnDecoration(instance), instance.x, instance.y);
            return;
        }
        facility.facilityInstance = instance;
        dicFacility[instance.id] = facility;
    }

    public void UpdateGridMap(DecorationInstanceData instance)
    {
        if (instance.isInventory || instance.decoration == null)
        {
            return;
        }
        // Facilities are excluded; among the rest, the unbought piece is matched by decoration id
        // and cell.
        IsoGameObject obj = occupied.Keys.FirstOrDefault(o => o != null && !(o is FacilityDecoration) && o.instanceId == -1 && o.id == instance.decorationId && o.posX == instance.x && o.posY == instance.y);
        if (obj is Decoration)
        {
            ((Decoration)obj).decorationInstance = instance;
        }
        else if (obj is WallDecoration)
        {
            ((WallDecoration)obj).decorationInstance = instance;
        }
        else if (instance.decoration.type == DecorationData.DecorationType.kWallDecoration)
        {
            Commit(SpawnWallDecoration(instance), instance.x, instance.y);
        }
        else
        {
            Commit(SpawnDecoration(instance), instance.x, instance.y);
        }
    }
    #endregion

    #region Floors and walls
    public void UpdateFloorTile(int id, int x, int y)
    {
        // Cells outside the room are ignored; otherwise both the floor and the data change, so
        // SaveEdits sends the new list.
        if (InRange(x, y))
        {
            floors[x, y].SetAndChangeFloorTile(id);
            roomData.listFloorData[x * maxY + y] = id;
            roomChanged = true;
        }
    }

    public void UpdateWallpaper(int id, int x, int y, WallDecorationDirection dir)
    {
        // wall.index is the position along its wall: x for the left wall, y for the right.
        Wall wall = WallAt(dir, x, y);
        if (wall != null)
        {
            wall.SetAndChangeWallpaper(id, dir);
            (dir == WallDecorationDirection.Left ? roomData.listLWallData : roomData.listRWallData)[wall.index] = id;
            roomChanged = true;
        }
    }

    /// <summary>
    /// Paints every floor cell with the tile; FillAllResponse then keeps or undoes it.
    /// </summary>
    public void FillAllFloorTiles(int id)
    {
        // The backup is taken only once. Two fills before FillAllResponse keep the state from
        // before the first, and roomChanged waits for the confirmation.
        KeepFillBackup();
        for (int i = 0; i < maxSize; i++)
        {
            roomData.listFloorData[i] = id;
        }
        PaintRoom();
    }

    public void FillAllWallpapers(int id)
    {
        KeepFillBackup();
        for (int x = 0; x < maxX; x++)
        {
            roomData.listLWallData[x] = id;
        }
        for (int y = 0; y < maxY; y++)
        {
            roomData.listRWallData[y] = id;
        }
        PaintRoom();
    }

    public void FillAllResponse(bool confirm)
    {
        // With no fill pending, neither answer changes anything.
        if (fillBackup == null)
        {
            return;
        }
        if (confirm)
        {
            roomChanged = true;
        }
        else
        {
            // Cancelling puts the copied lists back into the data and redraws the room from them.
            roomData.listFloorData = fillBackup[0];
            roomData.listLWallData = fillBackup[1];
            roomData.listRWallData = fillBackup[2];
            PaintRoom();
        }
        fillBackup = null;
    }

    private void KeepFillBackup()
    {
        if (fillBackup == null)
        {
            // Lists are copied, so the fill's writes do not reach the backup.
            fillBackup = new[] { new List<int>(roomData.listFloorData), new List<int>(roomData.listLWallData), new List<int>(roomData.listRWallData) };
        }
    }

    private void PaintRoom()
    {
        // Every floor and wall is redrawn from the data lists.
        for (int x = 0; x < maxX; x++)
        {
            for (int y = 0; y < maxY; y++)
            {
                floors[x, y].SetAndChangeFloorTile(roomData.listFloorData[x * maxY + y]);
            }
            leftWalls[x].SetAndChangeWallpaper(roomData.listLWallData[x], WallDecorationDirection.Left);
        }
        for (int y = 0; y < maxY; y++)
        {
            rightWalls[y].SetAndChangeWallpaper(roomData.listRWallData[y], WallDecorationDirection.Right);
        }
    }

    private static void Pad(List<int> list, int count)
    {
        // Only appends: a longer list is kept whole, and SaveEdits then sends just the room-sized
        // prefixes.
        while (list.Count < count)
        {
            list.Add(1);
        }
    }
    #endregion

    #region Effects
    public void DoInventoryCollectEffect(int itemId)
    {
        ItemData item = Singleton<GameDataManager>.Instance.GetItemDataById(itemId);
        // Nothing plays without an inventory station or when the item id is unknown.
        if (inventoryDecoration != null && item != null)
        {
            inventoryDecoration.DoInventoryEffect(item.spriteIcon);
        }
    }

    /// <summary>
    /// The facility shows the recipe's ingredients going in.
    /// </summary>
    public void DoFacilityCookEffect(RecipeData recipeData, int facilityInstanceId)
    {
        FacilityDecoration facility;
        // An unknown or destroyed facility shows nothing.
        if (!dicFacility.TryGetValue(facilityInstanceId, out facility) || facility == null)
        {
            return;
        }
        List<Sprite> icons = recipeData.dictRequirement.Keys.Select(id => Singleton<GameDataManager>.Instance.GetItemDataById(id))
            .Where(item => item != null).Select(item => item.spriteIcon).ToList();
        // Ingredients without ItemData are dropped, then the list is padded with nulls to at least
        // three: a two-ingredient recipe gives [a, b, null]; four ingredients stay four.
        while (icons.Count < 3)
        {
            icons.Add(null);
        }
        facility.SetPlayingCookEffect(true);
        facility.DoFacilityCookEffect(icons);
    }
    #endregion

    #region Server
    private void Buy(IsoGameObject obj)
    {
        bool isFacility = obj is FacilityDecoration;
        FacilityData facilityData = isFacility ? Singleton<GameDataManager>.Instance.GetFacilityDataById(obj.id) : null;
        DecorationData decorationData = isFacility ? null : Singleton<GameDataManager>.Instance.GetDecorationDataById(obj.id);
        UserData user = Singleton<GameDataManager>.Instance.userData;
        // Missing data means a coin price of 0.
        CurrencyData.Type priceType = facilityData != null ? facilityData.priceType : decorationData != null ? decorationData.priceType : CurrencyData.Type.kCoin;
        int price = facilityData != null ? facilityData.price : decorationData != null ? decorationData.price : 0;
        // Real coin and coin are checked against the balance; for any other currency, owned equals
        // price, so the check passes.
        int owned = priceType == CurrencyData.Type.kRealCoin ? user.realCoin : priceType == CurrencyData.Type.kCoin ? user.coin : price;
        // When the player cannot pay, the dropped piece is removed from the grid and destroyed,
        // and no request is sent.
        if (owned < price)
        {
            Debug.Log("Not enough currency to buy " + obj.name);
            occupied.Remove(obj);
            RefreshGrid();
            Destroy(obj.gameObject);
            return;
        }
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add(isFacility ? "facility_id" : "decoration_id", obj.id.ToString());
        param.Add("x", obj.posX.ToString());
        param.Add("y", obj.posY.ToString());
        // Rotation is the direction's enum value. Once the server answers, UpdateGridMap can match
        // the piece by id and cell.
        param.Add("rotation", Rotation(obj).ToString());
        param.Add("in_inventory", "0");
        Singleton<DessertRequest>.Instance.CallAPI(isFacility ? DessertURL.FACILITY_BUY_API : DessertURL.DECORATION_BUY_API, param, mainScene);
    }

    private static int Rotation(IsoGameObject obj)
    {
        // Wall pieces use the wall direction enum, others DecorationDirection, each cast to int.
        return obj is WallDecoration ? (int)((WallDecoration)obj).currentDirection : (int)((Decoration)obj).currentDirection;
    }

    /// <summary>
    /// Remembers the piece's latest place (or storage) for saving; the special stations also move in
    /// the player's data.
    /// </summary>
    private void RecordEdit(IsoGameObject obj, bool inInventory)
    {
        // Each piece keeps one entry, keyed by type and instance id, so moving the same table
        // twice leaves only "decoration:42" with its latest place.
        JSONNode edit = JSON.Parse("{}");
        edit["x"].AsInt = obj.posX;
        edit["y"].AsInt = obj.posY;
        edit["rotation"].AsInt = Rotation(obj);
        string special = obj == supplierDecoration ? "supplier" : obj == inventoryDecoration ? "inventory"
            : obj == fridgeDecoration ? "fridge" : obj == menuDecoration ? "menu" : null;
        // A station is also written into roomData, so a later Setup already places it where it was
        // moved.
        if (special != null)
        {
            Vector2 pos = new Vector2(obj.posX, obj.posY);
            DecorationDirection dir = (DecorationDirection)Rotation(obj);
            if (special == "supplier") { roomData.supplierPos = pos; roomData.supplierDirection = dir; }
            else if (special == "inventory") { roomData.inventoryPos = pos; roomData.inventoryDirection = dir; }
            else if (special == "fridge") { roomData.frigdePos = pos; roomData.fridgeDirection = dir; }
            else { roomData.menuPos = pos; roomData.menuDirection = dir; }
            edit["type"] = special;
            pendingEdits["special:" + special] = edit;
            return;
        }
        // Every non-facility piece, wall decorations included, is saved as a decoration.
        string type = obj is FacilityDecoration ? "facility" : "decoration";
        edit["type"] = type;
        edit["instance_id"].AsInt = obj.instanceId;
        edit["in_inventory"].AsInt = inInventory ? 1 : 0;
        pendingEdits[type + ":" + obj.instanceId] = edit;
    }

    private void SaveEdits()
    {
        // Each station edit goes in its own request; all other edits go together as one JSON array
        // in edit_data.
        JSONArray batch = new JSONArray();
        foreach (KeyValuePair<string, JSONNode> edit in pendingEdits)
        {
            if (edit.Key.StartsWith("special:"))
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("type", edit.Value["type"]);
                param.Add("x", edit.Value["x"]);
                param.Add("y", edit.Value["y"]);
                param.Add("rotation", edit.Value["rotation"]);
                Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_EDIT_SPECIAL_FACILITY, param, mainScene);
            }
            else
            {
                batch.Add(edit.Value);
            }
        }
        if (batch.Count > 0)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("edit_data", batch.ToString());
            Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_BATCH_EDIT, param, mainScene);
        }
        // Cleared after sending, so the next editing session starts empty.
        pendingEdits.Clear();
        if (roomChanged)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            // Only the room-sized part of each list is sent, comma joined: a 2 by 2 floor of [1,
            // 1, 3, 1] becomes "1,1,3,1".
            param.Add("floor_data", string.Join(",", roomData.listFloorData.Take(maxSize)));
            param.Add("wall_data_l", string.Join(",", roomData.listLWallData.Take(maxX)));
            param.Add("wall_data_r", string.Join(",", roomData.listRWallData.Take(maxY)));
            Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_SET_ROOM_DATA, param, mainScene);
            roomChanged = false;
        }
        // The carpet is sent only when roomData.carpetId no longer matches the one last saved.
        if (roomData.carpetId != savedCarpetId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("carpet_id", roomData.carpetId.ToString());
            Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_EDIT_CARPET, param, mainScene);
            savedCarpetId = roomData.carpetId;
        }
    }
    #endregion
}
