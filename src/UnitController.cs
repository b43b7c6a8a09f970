/*
 * Spawns and tracks the units on the map: customers on a random timer, staff added by callers, one
 * time-limited mission NPC and one staff candidate. Update is paused while frozen or in edit mode.
 * It counts unscaled time to spawn the next customer (or the NPC once its mission cooldown has
 * passed), spawns a candidate every 60 s on the player's own map, and hands the first waiting
 * customer to the first free staff. Customers queue through WaitForServe and are removed through
 * RemoveCustomer. ClearAllUnit destroys every unit and empties the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitController : MonoBehaviour
{
    private MapController mapController;
    private NPCMissionUnit npcUnit;
    private RandomStaff randomStaff;
    
    #region for IAP Gen Customer
    [HideInInspector]
    public int maxCustomer = 0;
    /// <summary>
    /// Incremented for each seated customer and compared with the inventory total in
    /// CreateCustomer. Once it reaches that total, new customers arrive as NoTable.
    /// </summary>
    [HideInInspector]
    public int needFoodCustomerCount = 0;
    [HideInInspector]
    public bool genRealCoin = false;
    #endregion

    private List<Customer> listCustomer = new List<Customer>();
    private List<Staff> listStaff = new List<Staff>();
    /// <summary>
    /// Queue of customers waiting for staff. Only the first entry is tried each frame.
    /// </summary>
    private List<Customer> listWaitForServe = new List<Customer>();

    private bool freeze = false;
    /// <summary>
    /// Unscaled seconds since the last customer spawn, compared with customerTimer.
    /// </summary>
    private float deltaTime = 0.0f;
    private float deltaTime2 = 0.0f;

    /// <summary>
    /// At most two emojis may be active at once; see CanDoEmoji.
    /// </summary>
    private int maxEmojiCount = 2;
    private float customerTimer = 0f;
    private float supplierTimer = 0f;
    private float foodStreetUnitTimer = 0f;
    private float randomStaffTimer = 0f;
    private float randomStaffInterval = 60f;
    private float spawnSpeedMin = 0.5f;
    private float spawnSpeedMax = 2.5f;

    /// <summary>
    /// Rerolled for each customer from the min/max pairs below.
    /// </summary>
    private float randWalkSpeed = 0.05f;
    private float walkSpeedMin = 0.05f;
    private float walkSpeedMax = 0.09f;
    private float randEatSpeed = 10f;
    private float eatSpeedMin = 7.5f;
    private float eatSpeedMax = 12.5f;

    // for Debug UI
    private string stringSpawnSpeedMin = "0.5";
    private string stringSpawnSpeedMax = "2.5";
    private string stringWalkSpeedMin = "0.05";
    private string stringWalkSpeedMax = "0.09";
    private string stringEatSpeedMin = "7.5";
    private string stringEatSpeedMax = "12.5";

    /// <summary>
    /// Customers left before the next Coin or Exp customer. It starts at 8 or 9 because the integer
    /// Range excludes its maximum.
    /// </summary>
    private int counter;

    private int emojiCount = 0;


    // 壹、Unity 內建接口
    #region Unity接口

    // 初始化相關內容、參數
    void Awake()
    {
        mapController = GetComponent<MapController>();
    }

    // Use this for initialization
    void Start() {
        // The first spawn waits a random 0.5 to 2.5 seconds.
        customerTimer = Random.Range(spawnSpeedMin, spawnSpeedMax);// 生成顧客之速度

        counter = Random.Range(8, 10);
    }

    // Update is called once per frame
    void Update()
    {
        // No spawning, timing or serving happens while frozen or in edit mode.
        if (freeze || mapController.isEditMode)
        {
            return;
        }

        // Time is added only on frames that do not spawn, so each spawn draws a fresh random wait
        // and starts again from 0.
        if (deltaTime >= customerTimer)
        {
            deltaTime = 0.0f;
            customerTimer = Random.Range(spawnSpeedMin, spawnSpeedMax);

            if (!mapController.isVisitScene)
            {
                if (GameDataManager.Instance.userData != null)
                {
                    TimeLimitMissionData timeLimitMisstion = GameDataManager.Instance.userData.timeLimitMission;
                    // The NPC replaces a customer only when a mission exists, no NPC is present,
                    // its status is "cd" and server time has reached endAt. Visited maps always
                    // get customers.
                    if (timeLimitMisstion != null && npcUnit == null && timeLimitMisstion.status == "cd" 
                        && GameDataManager.Instance.serverTime >= timeLimitMisstion.endAt)
                    {
                        CreateNPCUnit();
                    }
                    else
                    {
                        CreateCustomer();
                    }
                }
            }
            else
            {
                CreateCustomer();
            }
        }
        else 
        {
            deltaTime += Time.unscaledDeltaTime;
        }

        // A staff candidate visits the player's own café every randomStaffInterval unscaled seconds, one at a time.
        if (!mapController.isVisitScene && randomStaff == null && GameDataManager.Instance.userData != null)
        {
            // This timer holds while a candidate exists and restarts from 0 after each spawn.
            randomStaffTimer += Time.unscaledDeltaTime;
            if (randomStaffTimer >= randomStaffInterval)
            {
                randomStaffTimer = 0f;
                CreateRandomStaff();
            }
        }

        // If no staff is free, the customer stays at the head of the queue and is retried next
        // frame.
        if (listWaitForServe.Count > 0)
        {
            CheckFreeStaff(listWaitForServe[0]);
        }

    }

    void OnDestroy()
    {

    }

    #endregion

    #region 外部接口

    // 生成不同的人物接口
    public void CreateStaff(int x, int y, DecorationDirection dir, Node startWalkNode, StaffInstanceData staffInstance) { 
        // Each unit is a clone of the shared "Unit" prefab placed under the map's scene transform.
        // Staff join listStaff, which CheckFreeStaff and FreezeAllUnit use.
        GameObject staffObj = Instantiate(AssetManager.Instance.GetObjectByName("Unit") as GameObject);
        staffObj.transform.parent = mapController.sceneTransform;
        Staff staff = staffObj.AddComponent<Staff>();
        staff.Init(x, y, dir, startWalkNode, this, staffInstance);
        listStaff.Add(staff);// 存入列表
    }

    private void CreateCustomer()
    {
        GameObject customerObj = Instantiate(AssetManager.Instance.GetObjectByName("Unit") as GameObject);
        customerObj.transform.parent = mapController.sceneTransform;
        Customer customer = customerObj.AddComponent<Customer>();
        StaffData data = GameDataManager.Instance.RandomValidStaffData();

        //速度隨機生成
        randWalkSpeed = Random.Range(walkSpeedMin, walkSpeedMax);
        randEatSpeed = Random.Range(eatSpeedMin, eatSpeedMax);

        //如果有空桌子
        if (mapController.GetAvaiableChair() != null  && GameDataManager.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory, true) > needFoodCustomerCount)
        {
            CustomerType customerType = CustomerType.Normal;

            // In visited maps customers stay Normal and counter does not change.
            if (mapController.isVisitScene)
            {
                //到别人的世界，产生对应挂件如金币或者经验值的条件
            }
            else if (counter <= 0)
            {
                //随机产生挂件
                int coinOrExp = UnityEngine.Random.Range(1, 10);
                if (coinOrExp % 2 != 1)
                {
                    customerType = CustomerType.Coin;
                }
                else
                {
                    customerType = CustomerType.Exp;
                }
                counter = UnityEngine.Random.Range(3, 8);
            }
            else
            {
                counter--;
            }
            customer.Init(data, this, mapController.GetAvaiableChair(), mapController.GetDoorNode(),
                        customerType, randWalkSpeed, randEatSpeed);

            listCustomer.Add(customer);// 存入列表

            #region 餵人計數 For IAP
            needFoodCustomerCount++;
            #endregion
        }
        else {
            customer.Init(data, this, mapController.GetAvaiableChair(), mapController.GetDoorNode(), CustomerType.NoTable, randWalkSpeed, randEatSpeed);
            listCustomer.Add(customer);// 存入列表
        }
    }

    private void CreateNPCUnit()
	{
        // Only one NPC exists at a time. Its look comes from the staff entry keyed by the
        // mission's staffIconId.
        if (npcUnit == null)
        {
            StaffData data = GameDataManager.Instance.GlobalData.dictStaff[GameDataManager.Instance.userData.timeLimitMission.staffIconId];

            GameObject npcObj = Instantiate(AssetManager.Instance.GetObjectByName("Unit") as GameObject);

            npcObj.transform.parent = mapController.sceneTransform;
            npcUnit = npcObj.AddComponent<NPCMissionUnit>();

            npcUnit.Init(-1, 25, data.id, data.defaultClothId, this, mapController.GetDoorNode(), GameDataManager.Instance.userData.timeLimitMission);
        }
    }

    private void CreateRandomStaff()
    {
        if (randomStaff == null)
        {
            GameObject staffObj = Instantiate(AssetManager.Instance.GetObjectByName("Unit") as GameObject);
            staffObj.transform.parent = mapController.sceneTransform;
            randomStaff = staffObj.AddComponent<RandomStaff>();
            // Comes down column -1 like the NPC and waits near the door for the hire answer.
            randomStaff.Init(-1, 25, GameDataManager.Instance.RandomValidStaffData(), this, mapController.GetDoorNode());
        }
    }
    #endregion

    public void CreateSupplierUnit(ProductionData productionData) {
    }

    public void CreateTutorialSupplierUnit(ProductionData productionData) {
    }

    public void CreateFoodStreetUnit()
	{
	}

    #region 工作人員受到控制
    // 控制所有對象的接口
    /// <summary>
    /// Freezes all unit.
    /// </summary>
    /// <param name="_freeze">If set to <c>true</c> freeze.</param>
    public void FreezeAllUnit(bool _freeze) {
        // 遍歷顧客人物，冷凍時間
        foreach (Customer customer in listCustomer) {
            customer.Freeze(_freeze);
        }
        // 遍歷職員人物，冷凍時間
        foreach (Staff staff in listStaff) {
            staff.Freeze(_freeze);
        }
        freeze = _freeze;
    }

    /// <summary>
    /// Clears all unit.
    /// </summary>
    public void ClearAllUnit() {
        // 刪除所有物件，並清空列表
        foreach (Customer customer in listCustomer) {
            Destroy(customer.gameObject);
        }
        listCustomer.Clear();
        listWaitForServe.Clear();

        foreach (Staff staff in listStaff) {
            Destroy(staff.gameObject);
        }
        listStaff.Clear();

        RemoveNpc();
        RemoveRandomStaff();
        genRealCoin = false;
    }

    public void WaitForServe(Customer customer) {
        // Duplicates are ignored, so each customer is queued at most once.
        if (!listWaitForServe.Contains(customer)) {
            listWaitForServe.Add(customer);
        }
    }

    /// <summary>
    /// Checks the free staff.
    /// </summary>
    /// <param name="waitForServeCustomer">Wait for serve customer.</param>
    private void CheckFreeStaff(Customer waitForServeCustomer) {
        // 獲取列表中有服務的對象
        Staff freeStaff = listStaff.Find(staff => staff.isFree == true);
        if (freeStaff != null) {
            freeStaff.ServeCustomer(waitForServeCustomer);
            freeStaff.NextMove();
            if (listWaitForServe.Contains(waitForServeCustomer)) {
                listWaitForServe.Remove(waitForServeCustomer);
            }
        }
    }

    /// <summary>
    /// Dos the serve finish.
    /// </summary>
    /// <param name="customer">Customer.</param>
    public void StaffServeFinish(Customer customer) {
        customer.NextMove();
    }
    #endregion

	/// <summary>
	/// The object is destroyed even if it was not in the list.
	/// </summary>
	public void RemoveCustomer(Customer customer) {
        if (listCustomer.Contains(customer)) {
            listCustomer.Remove(customer);
        }

        Destroy(customer.gameObject);

	}

    public void RemoveNpc()
	{
        if (npcUnit != null)
        {
            Destroy(npcUnit.gameObject);
            // Clearing the reference lets Update spawn a new NPC.
            npcUnit = null;
        }
    }

    public void RemoveRandomStaff()
    {
        if (randomStaff != null)
        {
            Destroy(randomStaff.gameObject);
            // Clearing the reference restarts the 60-second candidate countdown.
            randomStaff = null;
        }
    }

    public void NpcLeave(bool isComplete)
    {
        if (npcUnit != null)
        {
            // Does nothing if no NPC exists.
            npcUnit.Leave(isComplete);
        }
    }

    public void RandomStaffResponse(bool isHire)
    {
        if (randomStaff != null)
        {
            // Forwards the hire answer to the candidate, if one exists.
            randomStaff.ResponseAction(isHire);
        }
    }

    public void RemoveSupplierUnit(SupplierUnit supplierUnit) {
    }

    public void RemoveFoodStreetUnit(FoodStreetUnit foodStreetUnit) {
    }


    /// <summary>
    /// 	遊戲各時間點由UserDataRecordManager呼叫，此樓層有營業中的商品或有新產生的收益
	/// </summary>
	public void UpdateStaffInstance() {
        if (listStaff.Count > 0) {
            for (int i = 0; i < listStaff.Count; i++) {
                listStaff[i].UpdateStaffInstance();
            }
        }
    }

    public void OnSupplierInstanceUpdated()
    {
    }

    /// <summary>
    /// Callers pair AddEmoji with EndEmoji. This returns true while fewer than two emojis are
    /// active and the map is not a visited one.
    /// </summary>
    public bool CanDoEmoji()
    {
        return emojiCount < maxEmojiCount && !mapController.isVisitScene;
    }

    public void AddEmoji()
    {
        emojiCount++;
    }

    public void EndEmoji()
    {
        emojiCount--;
    }

    public List<Staff> GetStaffList()
    {
        // Returns the live list, so changes made by callers affect serving and freezing.
        return listStaff;
    }
}
