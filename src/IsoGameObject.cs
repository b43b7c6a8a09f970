/*
 * Places a multi-part isometric object on the map grid. Init collects every IsoObject under this
 * GameObject, takes the first as the main part, records each part's footprint cells, then
 * positions the object and starts the waiting animation. Each part's footprint is a list of
 * CoordinateNode cells relative to its origin, and a cell is also marked empty when its named
 * child holds an "Empty" child. Position, sorting and animation changes are pushed to every cell
 * of every part through dictCoordinates, so Init must run before any of them. Occupied and empty
 * cells are reported in map coordinates by adding posX and posY to the main part's offsets.
 */
using UnityEngine;
using System.Collections.Generic;
using IsoTools;
using System;
using System.Linq;

public class IsoGameObject : MonoBehaviour
{
    #region parameters
    
        #region const
		/// <summary>
		/// 物件中心點的差異值.
		/// </summary>
		protected const int SORTING_GROUP_SPACING = 4;
        #endregion

        #region public PROPERTIES
        /// <summary>
        /// 聲音檔名
        /// </summary>
        public string soundName;
        /// <summary>
        /// id
        /// </summary>
        public int id;
        /// <summary>
        /// 物品實例化id.
        /// </summary>
		public int instanceId = -1;
        /// <summary>
        /// 當前動畫狀態
        /// </summary>
		protected AnimatorState currentAnimatorState;

        /// <summary>
        /// Backing field for isEditMode.
        /// </summary>
        private bool _isEditMode;
        /// <summary>
        /// 是否在編輯模式下.
        /// </summary>
        /// <value><c>true</c> if is edit mode; otherwise, <c>false</c>.</value>
        public bool isEditMode
        {
            get { return _isEditMode; }
            set
            {
                // Any assignment, even of the same value, clears stopCheck, so the next Update
                // applies the animator state once more.
                _isEditMode = value;
                //只準檢查一次.
                stopCheck = false;
            }
        }
        /// <summary>
        /// x座標.
        /// </summary>
        /// <value>The position x.</value>
        public int posX
        {
            get { return coordinateNode.x; }
			set 
			{ 
                // Only the logical position and the main part move here; the other parts are moved
                // by the loop in SetPosition.
                coordinateNode.x = value;
                mainIsoObj.positionX = value;
			}
		}
        /// <summary>
        /// y座標.
        /// </summary>
        /// <value>The position y.</value>
        public int posY
        {
			get { return coordinateNode.y;}
			set 
			{ 
                coordinateNode.y = value;
                mainIsoObj.positionY = value;
			}
		}
        /// <summary>
        /// 取得主要物件x座標
        /// </summary>
        /// <value></value>
        public int mainObjPosX
        {
            // Rounds the main part's float position, which can be fractional after
            // SetPositionInEditMode, to the nearest cell; e.g. 3.6 gives 4.
            get { return Mathf.RoundToInt(mainIsoObj.positionX); }
        }
        /// <summary>
        /// 取得主要物件y座標
        /// </summary>
        /// <value></value>
        public int mainObjPosY
        {
            get { return Mathf.RoundToInt(mainIsoObj.positionY); }
        }

        /// <summary>
        /// 主要物件(div_001素材).
        /// </summary>
        /// <value>The main iso object.</value>
        public IsoTools.IsoObject mainIsoObj{ get; protected set; }

        /// <summary>
        /// 初始化時設定的座標系.
        /// </summary>
        /// <value>The origin.</value>
        protected List<CoordinateNode> originCoordinates
        {
			get 
			{
				// Before SetOriginCoordinates has filled the dictionary this yields a new empty
				// list, so coordinate queries return nothing instead of throwing.
				if (dictCoordinates.Count > 0)
				{
					return dictCoordinates[mainIsoObj];
				}
				else
				{
					return new List<CoordinateNode>();					
				}
			}
        }

        /// <summary>
        /// 此物件中為空的座標點(主要用於餐廳，如果餐桌和椅子都被放置，才會有effect正常顯示，其他例外).
        /// </summary>
        /// <value>The origin.</value>
		protected List<CoordinateNode> emptyCoordinates
		{
			get 
			{
				if (dictEmptyCoordinates.Count > 0)
				{
					return dictEmptyCoordinates[mainIsoObj];
				}
				else
				{
					return new List<CoordinateNode>();					
				}
			}
		}

		/// <summary>
		/// Grid position of the object as a whole; its x and y back posX and posY.
		/// </summary>
		protected CoordinateNode coordinateNode = new CoordinateNode(0, 0);
        // store coordinates
        protected Dictionary<IsoObject, List<CoordinateNode>> dictCoordinates = new Dictionary<IsoObject, List<CoordinateNode>>();
		// store empty coordinates
		protected Dictionary<IsoObject, List<CoordinateNode>> dictEmptyCoordinates = new Dictionary<IsoObject, List<CoordinateNode>>();

        /// <summary>
        /// 物件(含effect) list.
        /// </summary>
        protected List<IsoObject> isoObjList = new List<IsoObject>();
        /// <summary>
        /// 控制座標點.
        /// </summary>
        protected List<CoordinateNode> currentCoordinates;
        /// <summary>
        /// The map controller.
        /// </summary>
        protected MapController mapController;
        #endregion

        #region private PROPERTIES
        /// <summary>
        /// 檢查一次即可.
        /// </summary>
        protected bool stopCheck;
        #endregion
        #endregion

        #region UNITY
    protected virtual void Awake()
    {
        mapController = FindObjectOfType<MapController>();
    }

    /// <summary>
    /// stopCheck starts false, so this runs on the first frame and then once after each isEditMode
    /// assignment.
    /// </summary>
    protected virtual void Update()
    {
        if (stopCheck)
        {
            return;
        }
        //3c執行發現，isEditMode & SetAnimatiorState順序不能顛倒.
        SetAnimatiorState(isEditMode ? AnimatorState.Waiting : AnimatorState.Waiting);
        stopCheck = true;
    }
        #endregion

        #region public FUNCTION
		/// <summary>
		/// 初始化一些記錄點.
		/// </summary>
        /// <param name="_x">The x coordinate.</param>
        /// <param name="_y">The y coordinate.</param>
		public void Init(int _x, int _y){
			// find all components by root transform (auto get all transform with div & effect type).
			isoObjList = gameObject.GetComponentsInChildren<IsoObject>().ToList();
            // main object.
			mainIsoObj = isoObjList[0];
            // set off origin coordinates.
			SetOriginCoordinates();
            // set pos.
			SetPosition(_x, _y);
            // init animatior as waiting state.
			SetAnimatiorState(AnimatorState.Waiting);
		}
        /// <summary>
        /// 設置座落的占用點與空的占用點.
        /// </summary>
        protected void SetOriginCoordinates()
        {
            // For each part, every cell of its rounded sizeX by sizeY footprint is recorded with
            // the part; e.g. a size of 2 by 1 gives cells (0,0) and (1,0). A cell is also listed
            // as empty when the part has a descendant named "x,y" with a direct child whose name
            // contains "Empty".
            for (int i = 0; i < isoObjList.Count; i++)
            {
                var tempOriginCoordinates = new List<CoordinateNode>();
                var tempEmptyCoordinates = new List<CoordinateNode>();
                int sizeX = Mathf.RoundToInt(isoObjList[i].sizeX);
                int sizeY = Mathf.RoundToInt(isoObjList[i].sizeY);
                for (int x = 0; x < sizeX; x++)
                {
                    for (int y = 0; y < sizeY; y++)
                    {
                        var temp = new CoordinateNode(x, y, isoObjList[i]);
                        tempOriginCoordinates.Add(temp);
                        //find "Empty" sprite for restaurant(table,seat).
                        var target = isoObjList[i].transform.FindChildRecursively(x+","+y);
                        if(target != null){
							foreach (Transform childTran in target)
							{
								if (childTran.name.Contains("Empty"))
								{
									tempEmptyCoordinates.Add(new CoordinateNode(x, y));
								}
							}                        
                        }
                    }
                }
                // Indexer assignment replaces any earlier entry, so running this again rebuilds
                // the footprints instead of failing on duplicate keys.
                dictCoordinates[isoObjList[i]] = tempOriginCoordinates;
                dictEmptyCoordinates[isoObjList[i]] = tempEmptyCoordinates;
            }
        }

        /// <summary>
        /// 取得目前的所有座標(被占用).
        /// </summary>
        /// <returns>The current coordinates.</returns>
        public List<CoordinateNode> GetCurrentCoordinates()
        {
            // Only the main part's footprint is translated; e.g. at posX 5 and posY 3 a 2 by 2
            // footprint yields (5,3), (5,4), (6,3), (6,4).
            var tempCurrentCoordinates = new List<CoordinateNode>();
            foreach (CoordinateNode tempCoordinateNode in originCoordinates)
            {
                tempCurrentCoordinates.Add(new CoordinateNode(posX + tempCoordinateNode.x, posY + tempCoordinateNode.y));
            }
            return tempCurrentCoordinates;
        }

        public List<CoordinateNode> PreviewCoordinates(int newX, int newY)
        {
            // Same translation as GetCurrentCoordinates but for a candidate cell; the object, posX
            // and posY are left unchanged.
            var tempCurrentCoordinates = new List<CoordinateNode>();
            foreach (CoordinateNode tempCoordinateNode in originCoordinates)
            {
                tempCurrentCoordinates.Add(new CoordinateNode(newX + tempCoordinateNode.x, newY + tempCoordinateNode.y));
            }
            return tempCurrentCoordinates;
        }
        /// <summary>
        /// 取得空的座標(可自行擺放其他東西) -- 主要用於餐廳
        /// </summary>
        /// <returns>The empty coordinates.</returns>
        public List<CoordinateNode> GetEmptyCoordinates()
        {
            // Translates only the main part's empty cells by the current position; empty cells of
            // other parts are not reported.
            var tempCurrentCoordinates = new List<CoordinateNode>();
			foreach (CoordinateNode tempCoordinateNode in emptyCoordinates)
            {
                tempCurrentCoordinates.Add(new CoordinateNode(posX + tempCoordinateNode.x, posY + tempCoordinateNode.y));
            }
            return tempCurrentCoordinates;
        }
        /// <summary>
        /// 設置座標.
        /// </summary>
        /// <returns>The position.</returns>
        /// <param name="newX">The x coordinate.</param>
        /// <param name="newY">The y coordinate.</param>
        public List<CoordinateNode> SetPosition(int newX, int newY)
        {
            // posX and posY move the main part; the loop then puts every part, main included, on
            // the same origin and the returned list reflects the new cells.
            posX = newX;
            posY = newY;
            // set iso object position.
			foreach (IsoObject item in isoObjList)
			{
				item.positionX = newX;
				item.positionY = newY;
			}
            // set sorting order.
            SetSortingOrder(newX, newY);
            return GetCurrentCoordinates();
        }

        /// <summary>
        /// 設置物件座標(編輯模式).
        /// </summary>
        /// <param name="newX">The x coordinate.</param>
        /// <param name="newY">The y coordinate.</param>
        public void SetPositionInEditMode(float newX, float newY)
        {
            // Accepts fractional positions and leaves posX, posY and sorting untouched, so
            // SetPosition is needed afterwards to commit a cell.
            foreach (IsoObject item in isoObjList)
            {
                item.positionX = newX;
                item.positionY = newY;
                //只針對effect遊戲物件重置位置，因為item.positionX及positionY爲浮點數不會準確.
                item.transform.localPosition = mainIsoObj.transform.localPosition;
            }
        }
        /// <summary>
        /// 設置排序.
        /// </summary>
		protected virtual void SetSortingOrder(int newX, int newY)
		{
            // Order falls by 4 for each step of x+y; e.g. with maxSize 20, position (3,2) and cell
            // (1,0) the sum is 6, giving 80 - 24 = 56.
            foreach (IsoObject item in isoObjList)
            {
                foreach (CoordinateNode tempCoordinateNode in dictCoordinates[item])
                {
                    var tempSum = newX + tempCoordinateNode.x + newY + tempCoordinateNode.y;
                    var sortingOrder = mapController.maxSize * SORTING_GROUP_SPACING - tempSum * SORTING_GROUP_SPACING;
                    tempCoordinateNode.SetSpriteSortingOrder(sortingOrder);
                }
            }
		}

        /// <summary>
        /// 將物件移到最高層
        /// </summary>
        public void SetHighestSpriteSortingOrder()
        {
            foreach (IsoObject item in isoObjList)
            {
                foreach (CoordinateNode tempCoordinateNode in dictCoordinates[item])
                {
                    // Uses the rounded main-part position rather than posY and posX, so it tracks
                    // the object while it is dragged; e.g. maxSize 20 at (3,2) on cell (0,0) gives
                    // 160 - 20 = 140, against 60 from SetSortingOrder.
                    var tempSum = mainObjPosX + tempCoordinateNode.x + mainObjPosY + tempCoordinateNode.y;
                    //乘以2將物件放在地板(mainSortingOrder)之上.
                    var sortingOrder = mapController.maxSize * SORTING_GROUP_SPACING * 2 - tempSum * SORTING_GROUP_SPACING;
                    tempCoordinateNode.SetSpriteSortingOrder(sortingOrder);
                }
            }
        }
        /// <summary>
        /// 將物件移到最低層
        /// </summary>
		public void SetLowestSpriteSortingOrder()
		{
            foreach (IsoObject item in isoObjList)
            {
                foreach (CoordinateNode tempCoordinateNode in dictCoordinates[item])
                {
                    // Every cell of every part gets 0, whatever the position.
                    tempCoordinateNode.SetSpriteSortingOrder(0);
                }
            }
		}
        /// <summary>
        /// 設置animator機器狀態
        /// </summary>
		public void SetAnimatiorState(AnimatorState state){
            // Calls with the current state or with None do nothing, so cells are only updated on a
            // real change.
            if (currentAnimatorState != state && state != AnimatorState.None)
			{
                currentAnimatorState = state;
                foreach (IsoObject item in isoObjList)
                {
                    foreach (CoordinateNode tempCoordinateNode in dictCoordinates[item])
                    {
                        tempCoordinateNode.SetAnimatiorState(state);
                    }
                }
			}
		}

        public void FroceSetAnimatiorState()
        {
            // Re-sends the stored state to all cells, bypassing the equality check in
            // SetAnimatiorState.
            foreach (IsoObject item in isoObjList)
            {
                foreach (CoordinateNode tempCoordinateNode in dictCoordinates[item])
                {
                    tempCoordinateNode.SetAnimatiorState(currentAnimatorState);
                }
            }
        }
        #endregion
}
