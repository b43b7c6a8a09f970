/*
 * A passer-by on the food street that walks a fixed four-leg route of one-cell waypoints, pauses
 * once at a random booth spot, then removes itself. Init builds the route and starts
 * FollowPathWalk. Update, when not frozen, checks for the end of the path about once a second and
 * counts down the booth pause that the coroutine starts.
 */
using System.Collections;
using UnityEngine;

public class FoodStreetUnit : Unit
{
	private float deltaTime;

	private int randY1;

	private int randY2;

	private Vector3 watchBoothPos = Vector3.zero;

	private float watchBoothTime;

	private bool isWatchingBooth;

	private bool finishWatchBooth;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		if (freeze)
		{
			return;
		}
		base.Update();
		// Example: unscaled deltas of 0.4, 0.4 and 0.3 reach 1.1 on the fourth frame, which runs
		// the end-of-path check and resets the counter.
		if (deltaTime >= 1f)
		{
			if (pathIndex >= pathArray.Length)
			{
				unitController.RemoveFoodStreetUnit(this);
			}
			deltaTime = 0f;
		}
		else
		{
			deltaTime += Time.unscaledDeltaTime;
		}
		if (!isWatchingBooth)
		{
			return;
		}
		if (watchBoothTime <= 0f)
		{
			// finishWatchBooth stays true from here on, so the unit pauses at most once.
			isWatchingBooth = false;
			finishWatchBooth = true;
		}
		else
		{
			watchBoothTime -= Time.unscaledDeltaTime;
		}
	}

	public void Init(int _x, int _y, int _headId, int _bodyId, UnitController _unitController)
	{
		base.Init(_x, _y, _headId, _bodyId, _unitController);
		AddWalkPath();
	}

	/// <summary>
	/// Legs: along row randY1 from posX to x=-22, up column -22 to randY2, along row randY2 from
	/// -22 to -44, then down column -44 to y=-12. If posX is greater than -22, the first leg is
	/// empty.
	/// </summary>
	private void AddWalkPath()
	{
		randY1 = Random.Range(-7, -9);
		randY2 = Random.Range(-4, -6);
		System.Collections.Generic.List<Waypoint> list = new System.Collections.Generic.List<Waypoint>();
		for (int i = posX; i <= -22; i++)
		{
			list.Add(new Waypoint(new Vector3(i, randY1, 0f), DecorationDirection.RightTop));
		}
		for (int j = randY1; j <= randY2; j++)
		{
			list.Add(new Waypoint(new Vector3(-22f, j, 0f), DecorationDirection.LeftTop));
		}
		for (int k = -22; k >= -44; k--)
		{
			list.Add(new Waypoint(new Vector3(k, randY2, 0f), DecorationDirection.LeftBottom));
		}
		for (int l = randY2; l >= -12; l--)
		{
			list.Add(new Waypoint(new Vector3(-44f, l, 0f), DecorationDirection.RightBottom));
		}
		// The pause cell's x is an integer from -37 to -23, since the int overload excludes its
		// max; Range(1,3) returns 1 or 2, picking either row half the time.
		watchBoothPos = new Vector3(Random.Range(-37, -22), (float)((Random.Range(1, 3) == 1) ? randY1 : randY2), 0f);
		aStatus = AnimationStatus.Walk;
		pathArray = list.ToArray();
		pathIndex = 0;
		StopCoroutine(FollowPathWalk());
		StartCoroutine(FollowPathWalk());
	}

	protected IEnumerator FollowPathWalk()
	{
		if (pathArray.Length <= 0)
		{
			NextMove();
			yield break;
		}
		Waypoint currentWaypoint = pathArray[0];
		ChangeDirection(currentWaypoint.direction);
		while (true)
		{
			// The pause starts only on an exact position match, facing LeftTop on row randY1 and
			// RightBottom otherwise.
			if (watchBoothPos == mainIsoObj.position && !isWatchingBooth && !finishWatchBooth)
			{
				ChangeDirection((mainIsoObj.positionY == (float)randY1) ? DecorationDirection.LeftTop : DecorationDirection.RightBottom);
				aStatus = AnimationStatus.Idle;
				watchBoothTime = Random.Range(2f, 5f);
				isWatchingBooth = true;
			}
			if (!isWatchingBooth)
			{
				// Reaching a waypoint advances the index, turns to the waypoint's facing and
				// restores Walk after a pause.
				if (mainIsoObj.position == currentWaypoint.pos)
				{
					pathIndex++;
					if (pathIndex >= pathArray.Length)
					{
						break;
					}
					currentWaypoint = pathArray[pathIndex];
					if (direction != currentWaypoint.direction)
					{
						ChangeDirection(currentWaypoint.direction);
					}
					if (aStatus != AnimationStatus.Walk)
					{
						aStatus = AnimationStatus.Walk;
					}
				}
				// Steps at most speed per fixed-update tick toward the current waypoint.
				mainIsoObj.position = Vector3.MoveTowards(mainIsoObj.position, currentWaypoint.pos, speed);
			}
			yield return new WaitForFixedUpdate();
		}
		// Snaps to the nearest grid cell once the last waypoint is reached, before handing off to
		// NextMove.
		SetPosition(Mathf.RoundToInt(mainIsoObj.positionX), Mathf.RoundToInt(mainIsoObj.positionY));
		NextMove();
	}
}
