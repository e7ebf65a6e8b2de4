/*
 * Shows distance markers for a run (the player's average, previous and best, the world best, top
 * friends, and evenly spaced distances) as lines that scroll toward the character.
 * ProcessInitialize must run first: it loads profile sprites and names, builds a distance-sorted
 * queue of line data, picks the first record-frame target and spawns the lines already in range.
 * Each Update then does four things. It positions active lines by remaining rows. It fires a
 * one-time arrival effect when a line is passed. It advances the record frame to the nearest
 * unpassed ranked target. It moves the next queued data into a line once it is within the appear
 * distance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FeedbackLineController : GameControlObject
{
	public FeedbackLine FeedbackLinePrefab;
	public FeedbackLineArrival FeedbackLineArrivalPrefab;
	public FeedbackLineFaceArrival FeedbackLineFaceArrivalPrefab;
	public RecordFrame RecordFrame;

	/// <summary>
	/// Indexed by RankType.GetInfoIndex(); entries stay null where no profile was loaded.
	/// </summary>
	private Sprite[] _profileSprites;
	/// <summary>
	/// Filled with empty strings up front, so a rank with no data shows an empty name rather than
	/// null.
	/// </summary>
	private string[] _rankNames;

	private float AppearDistance { get { return 20f; } }

	public bool Initialized
	{
		get; private set;
	}

	public bool HideFeedbackArrival
	{
		get; private set;
	}

	/// <summary>
	/// Distance of the latest evenly spaced marker queued so far; it grows by the interval as the
	/// player approaches it.
	/// </summary>
	private int _defaultFeedbackLineDistance;
	private int _defaultFeedbackLineInterval;

	/// <summary>
	/// The target the record frame counts down to; null once no ranked target lies ahead.
	/// </summary>
	private FeedbackLineData _currentRecordFrameData;

	/// <summary>
	/// Pending line data, kept sorted by ascending distance with at most one entry per distance
	/// (see AddFeedbackLineData).
	/// </summary>
	private readonly List<FeedbackLineData> _feedbackLineDatas = new List<FeedbackLineData>();
	/// <summary>
	/// Spawned lines still tracked by Update; entries that become null are dropped there.
	/// </summary>
	private readonly List<FeedbackLine> _activateFeedbackLines = new List<FeedbackLine>();

	/// <summary>
	/// Pool key 1 holds plain arrival effects and key 2 holds face arrival effects.
	/// </summary>
	private GameObjectPool<int> _feedbackArrivalPool;
	private List<GameObject> _feedbackArrivalList;

	/// <summary>
	/// Scales with jump distance, so with a jump distance of 5 lines appear 100 units ahead.
	/// </summary>
	public float GetAppearDistance()
	{
		return this.AppearDistance * Controller.Player.GetJumpDistance();
	}

	public void SetHideFeedbackLineArrival(bool hide)
	{
		this.HideFeedbackArrival = hide;
	}

	public IEnumerator ProcessInitialize()
	{
		this._feedbackArrivalList = new List<GameObject>();

		this._feedbackArrivalPool = new GameObjectPool<int>();
		this._feedbackArrivalPool.AddTemplate(FeedbackLineArrivalPrefab.gameObject, 1, 1);
		this._feedbackArrivalPool.AddTemplate(FeedbackLineFaceArrivalPrefab.gameObject, 2, 1);

		yield return StartCoroutine(this.Controller.Effect.LoadEffect(this.Controller.Map.FeedbackArrivalPrefabName));

		// Uses the first threshold above the jump distance, else the last interval: with
		// thresholds {5, 10} and a jump distance of 7, index 1 is used.
		this._defaultFeedbackLineInterval = G.GameSettings.DefaultFeedbackLineIntervals.Last();
		int distance = this.Controller.Player.GetJumpDistance();
		for(int i = 0; i < G.GameSettings.DefaultFeedbackLineIntervalDistances.Length; ++i)
		{
			if(distance < G.GameSettings.DefaultFeedbackLineIntervalDistances[i])
			{
				this._defaultFeedbackLineInterval = G.GameSettings.DefaultFeedbackLineIntervals[i];
				break;
			}
		}


		this._profileSprites = new Sprite[GameRule.Data.RankInfoIndexCount];
		this._rankNames = Enumerable.Repeat(string.Empty, GameRule.Data.RankInfoIndexCount).ToArray();

		// One request object is reused for every load, so each sprite is read right after its own
		// load finishes.
		var spriteRequest = new SpriteRequest();

		//MyBest
		yield return StartCoroutine(G.ResourceManager.ProcessLoadSpriteFromUrl(spriteRequest, G.PlayerDataInfo.ProfileUrl_Small, 30f));
		this._profileSprites[RankType.MyBest.GetInfoIndex()] = spriteRequest.Sprite;
		// Falls back to the login id when the display name is empty.
		this._rankNames[RankType.MyBest.GetInfoIndex()] = string.IsNullOrEmpty(G.PlayerDataInfo.Name) ? G.PlayerDataInfo.LoginId : G.PlayerDataInfo.Name;
		//WorldBest
		if(G.WorldRankDatas.Length > (int)G.GameStartInfo.EpisodeIndex && G.WorldRankDatas[(int)G.GameStartInfo.EpisodeIndex] != null
			&& G.WorldRankDatas[(int)G.GameStartInfo.EpisodeIndex].Length > 0)
		{
			// Only the top entry of the episode's world ranking is used.
			RankData worldRankData = G.WorldRankDatas[(int)G.GameStartInfo.EpisodeIndex][0];
			if(worldRankData != null)
			{
				if(string.IsNullOrEmpty(worldRankData.ProfileUrl) == false)
				{
					yield return StartCoroutine(G.ResourceManager.ProcessLoadSpriteFromUrl(spriteRequest, worldRankData.ProfileUrl, 30f));
					this._profileSprites[RankType.WorldBest.GetInfoIndex()] = spriteRequest.Sprite;
				}
				else
				{
					this._profileSprites[RankType.WorldBest.GetInfoIndex()] = null;
				}

				this._rankNames[RankType.WorldBest.GetInfoIndex()] = worldRankData.Name;
			}
		}
		// Friends
		RankData[] friendRankDatas = G.GetFriendRanksByEpisode((int)G.GameStartInfo.EpisodeIndex, null);
		// Takes up to three friends, filling the Rank1 slot and the two slots after it.
		for(int i = 0; i < 3; ++i)
		{
			if(friendRankDatas.Length <= i)
			{
				break;
			}

			int index = i + RankType.Rank1.GetInfoIndex();
			// A friend whose record equals the player's best record reuses the player's own sprite
			// and name, with no download.
			if(friendRankDatas[i].Records[(int)G.GameStartInfo.EpisodeIndex] == G.PlayerDataInfo.BestRecords[(int)G.GameStartInfo.EpisodeIndex])
			{
				this._profileSprites[index] = this._profileSprites[RankType.MyBest.GetInfoIndex()];
				this._rankNames[index] = this._rankNames[RankType.MyBest.GetInfoIndex()];
			}
			else
			{
				if(string.IsNullOrEmpty(friendRankDatas[i].ProfileUrl) == false)
				{
					yield return StartCoroutine(G.ResourceManager.ProcessLoadSpriteFromUrl(spriteRequest, friendRankDatas[i].ProfileUrl, 30f));
					this._profileSprites[index] = spriteRequest.Sprite;
				}
				else
				{
					this._profileSprites[index] = null;
				}

				this._rankNames[index] = friendRankDatas[i].Name;
			}
		}

		// Must follow the interval choice above, since the first evenly spaced marker uses that
		// interval.
		this.InitializeFeedbackData();


		if(G.IsOfflineMode)
		{
			RecordFrame.gameObject.SetActive(false);
		}

		// Called before SpawnStartFeedbackLines, so lines already in range are still counted as
		// targets.
		this.SetRecordFrame(this.GetNextRecordFrameTarget());
		
		this.SpawnStartFeedbackLines();
		this.Initialized = true;
	}

	/// <summary>
	/// Returns the unpassed entry with the smallest distance from both the pending queue and the
	/// spawned lines, or null if there is none.
	/// </summary>
	private FeedbackLineData GetNextRecordFrameTarget()
	{
		FeedbackLineData min = null;
		foreach(var data in this._feedbackLineDatas)
		{
			// Skips entries already reached and types whose info index is not above zero.
			if(data.Distance <= this.Controller.Player.Distance
				|| data.Type.GetInfoIndex() <= 0)
			{
				continue;
			}

			if(min == null)
			{
				min = data;
			}
			else if(data.Distance < min.Distance)
			{
				min = data;
			}
		}

		foreach(var line in this._activateFeedbackLines)
		{
			var data = line.Data;
			if(data.Distance <= this.Controller.Player.Distance
				|| data.Type.GetInfoIndex() <= 0)
			{
				continue;
			}

			if(min == null)
			{
				min = data;
			}
			else if(data.Distance < min.Distance)
			{
				min = data;
			}
		}

		return min;
	}

	private void InitializeFeedbackData()
	{
		var feedbackLineInfo = G.GameStartInfo.FeedbackLineInfo;
		this.AddFeedbackLineData(new FeedbackLineData { Type = RankType.MyAverage, Distance = feedbackLineInfo.MyAverage });
		this.AddFeedbackLineData(new FeedbackLineData { Type = RankType.MyPrevious, Distance = feedbackLineInfo.MyPrevious });
		this.AddFeedbackLineData(new FeedbackLineData { Type = RankType.MyBest, Distance = feedbackLineInfo.MyBest });
		this.AddFeedbackLineData(new FeedbackLineData { Type = RankType.WorldBest, Distance = feedbackLineInfo.WorldBest });
		this.AddFeedbackLineData(new FeedbackLineData { Type = RankType.Rank1, Distance = feedbackLineInfo.Rank1 });
		this.AddFeedbackLineData(new FeedbackLineData { Type = RankType.Rank2, Distance = feedbackLineInfo.Rank2 });
		this.AddFeedbackLineData(new FeedbackLineData { Type = RankType.Rank3, Distance = feedbackLineInfo.Rank3 });
		// Queues the first evenly spaced marker at one interval; AddFeedbackLineData drops it if
		// the interval is not positive.
		this.AddFeedbackLineData(new FeedbackLineData { Type = RankType.Distance, Distance = this._defaultFeedbackLineInterval });
		this._defaultFeedbackLineDistance = this._defaultFeedbackLineInterval;
	}

	/// <summary>
	/// Keeps spawning until a pass adds no line, so every line within the appear distance at start
	/// is created at once.
	/// </summary>
	private void SpawnStartFeedbackLines()
	{
		var activateLineCount = 0;
		while(true)
		{
			this.SpawnAndAddFeedbackLine();
			if(activateLineCount == this._activateFeedbackLines.Count)
			{
				break;
			}

			activateLineCount = this._activateFeedbackLines.Count;
		}
	}

	protected void Update()
	{
		if(this.Initialized == false)
		{
			return;
		}
		
		// Walks backwards so RemoveAt does not skip elements; effects that deactivated themselves
		// go back through the pool.
		for(int i = this._feedbackArrivalList.Count - 1; i >= 0; --i)
		{
			var obj = this._feedbackArrivalList[i];
			if(obj.gameObject.activeSelf == false)
			{
				this._feedbackArrivalList.RemoveAt(i);
				this._feedbackArrivalPool.Remove(obj);
			}
		}

		for(int i = this._activateFeedbackLines.Count - 1; i >= 0; --i)
		{
			var feedbackLine = this._activateFeedbackLines[i];
			if(feedbackLine == null)
			{
				this._activateFeedbackLines.RemoveAt(i);
				continue;
			}

			feedbackLine.gameObject.SetActive(true);

			// Zero or negative means the player has reached or passed the line.
			var remainingDistance = feedbackLine.Data.Distance - this.Controller.Player.Distance;
			// Y is derived from the rows left before the line's distance, offset from the
			// character's start Y.
			var remainingRowCount = this.Controller.Player.GetRemainingRowCount(
				feedbackLine.Data.Distance, this.Controller.Obstacle.ObstacleRowIndex, true);
			var localPositionY = G.GameSettings.CharacterStartingPoint.y
				+ remainingRowCount * G.GameSettings.WallSpeed.y;

			feedbackLine.transform.SetLocalPositionY(localPositionY);

			// IsArrival guards the arrival callback and effect so they fire only once per line.
			if(feedbackLine.IsArrival == false && remainingDistance <= 0)
			{
				feedbackLine.IsArrival = true;

				this.Controller.OnArrivalFeedbackLine(feedbackLine.Data, localPositionY);

				SpawnFeedbackArrival(feedbackLine.Data, Vector3.zero);

				feedbackLine.Hide();
			}
		}

		// Once the current target is passed, the frame moves on to the next one, or to the clear
		// state.
		if(this._currentRecordFrameData != null && this._currentRecordFrameData.Distance <= this.Controller.Player.Distance)
		{
			this.SetRecordFrame(this.GetNextRecordFrameTarget());
		}

		if(this._currentRecordFrameData != null)
		{
			RecordFrame.UpdateDistance(this._currentRecordFrameData.Distance - this.Controller.Player.Distance);
		}
		else
		{
			// With no target left, the frame shows the player's own distance instead of a
			// countdown.
			RecordFrame.UpdateDistance(this.Controller.Player.Distance);
		}

		this.SpawnAndAddFeedbackLine();
	}

	/// <summary>
	/// In offline mode the frame is hidden and nothing is set, so the current target stays null.
	/// </summary>
	private void SetRecordFrame(FeedbackLineData feedbackLineData)
	{
		if(G.IsOfflineMode)
		{
			return;
		}

		if(feedbackLineData == null)
		{
			// With no target left, the frame shows the player's own best profile as cleared.
			RecordFrame.SetClear(this._profileSprites[RankType.MyBest.GetInfoIndex()], this._rankNames[RankType.MyBest.GetInfoIndex()]);
			this._currentRecordFrameData = null;
		}
		else
		{
			RecordFrame.Initialize(
				feedbackLineData.Type
				, this._profileSprites[feedbackLineData.Type.GetInfoIndex()]
				, this._rankNames[feedbackLineData.Type.GetInfoIndex()]);

			this._currentRecordFrameData = feedbackLineData;
		}
	}

	/// <summary>
	/// Spawns at most one line per call, always the head of the sorted queue. It also extends the
	/// evenly spaced markers one interval at a time once the latest marker is in range.
	/// </summary>
	private void SpawnAndAddFeedbackLine()
	{
		var feedbackLineData = this._feedbackLineDatas.First();
		float appearDistance = GetAppearDistance();

		if(feedbackLineData.Distance - this.Controller.Player.Distance <= appearDistance)
		{
			SpawnFeedbackLine(feedbackLineData);

			this._feedbackLineDatas.RemoveAt(0);
		}

		if(this._defaultFeedbackLineDistance - this.Controller.Player.Distance <= appearDistance)
		{
			this._defaultFeedbackLineDistance += this._defaultFeedbackLineInterval;
			this.AddFeedbackLineData(new FeedbackLineData { Type = RankType.Distance, Distance = this._defaultFeedbackLineDistance });
		}
	}

	/// <summary>
	/// Ignores distances of zero or less. Inserts after every entry whose distance is less than or
	/// equal to the new one, so [100, 200] plus 150 gives [100, 150, 200].
	/// </summary>
	private void AddFeedbackLineData(FeedbackLineData feedbackLineData)
	{
		if(feedbackLineData.Distance <= float.Epsilon)
		{
			return;
		}

		for(int i = this._feedbackLineDatas.Count - 1; i >= 0; --i)
		{
			var data = this._feedbackLineDatas[i];
			if(data.Distance == feedbackLineData.Distance)
			{
				// On a tie in distance, the entry with the greater RankType stays; otherwise it is
				// replaced by the new one.
				if(data.Type > feedbackLineData.Type)
				{
					return;
				}

				this._feedbackLineDatas.RemoveAt(i);
				break;
			}
		}

		int insertIndex = 0;
		foreach(var data in this._feedbackLineDatas)
		{
			if(data.Distance > feedbackLineData.Distance)
			{
				break;
			}

			insertIndex++;
		}

		this._feedbackLineDatas.Insert(insertIndex, feedbackLineData);
	}

	public void SpawnFeedbackLine(FeedbackLineData feedbackLineData)
	{
		this.Controller.OnSpawnFeedbackLine(feedbackLineData);

		var obj = this.gameObject.AddChild(FeedbackLinePrefab.gameObject);
		var feedbackLine = obj.GetComponent<FeedbackLine>();
		feedbackLine.Initialize(feedbackLineData);
		// Starts inactive; Update activates it after placing it.
		obj.SetActive(false);
		
		this._activateFeedbackLines.Add(feedbackLine);
	}

	public void SpawnFeedbackArrival(FeedbackLineData feedbackLineData, Vector3 postiionOffset)
	{
		if(this.HideFeedbackArrival)
		{
			return;
		}

		if(feedbackLineData.Type.IsShowFace() == true)
		{
			this.SpawnFeedbackFaceArrival(feedbackLineData, postiionOffset);
			return;
		}

		// Plain arrivals come from pool key 1; types that show a face are sent to
		// SpawnFeedbackFaceArrival instead.
		var obj = this._feedbackArrivalPool.Get(1);
		var feedbackArrival = obj.GetComponent<FeedbackLineArrival>();
		feedbackArrival.transform.SetAsLastSibling();
		obj.SetActive(true);

		// Update sets IsArrival before calling here, so arrivals triggered by a line always get a
		// random offset of up to ±0.4 on each axis.
		if(_activateFeedbackLines.Any(p => p.IsArrival == true))
		{
			postiionOffset += new Vector3(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f), 0);
		}

		feedbackArrival.Initialize(feedbackLineData, postiionOffset);
		this._feedbackArrivalList.Add(obj);
	}

	public void SpawnFeedbackFaceArrival(FeedbackLineData feedbackLineData, Vector3 postiionOffset)
	{
		if(this.HideFeedbackArrival)
		{
			return;
		}

		if(feedbackLineData.Type.IsShowFace() == false)
		{
			return;
		}

		// Face arrivals come from pool key 2 and are set up with the current character id.
		var obj = this._feedbackArrivalPool.Get(2);
		var feedbackArrival = obj.GetComponent<FeedbackLineFaceArrival>();
		feedbackArrival.transform.SetAsLastSibling();
		obj.SetActive(true);
		feedbackArrival.Initialize((int)G.GameStartInfo.CharacterId);
		feedbackArrival.Play(feedbackLineData);

		this._feedbackArrivalList.Add(obj);
	}

	/// <summary>
	/// Fires a WorldBest arrival at a random distance at the character's start height, with no line
	/// spawned.
	/// </summary>
	public void TestArrival()
	{
		float localPositionY = G.GameSettings.CharacterStartingPoint.y
			+ 0 * G.GameSettings.WallSpeed.y;
		var linedata = new FeedbackLineData { Distance = Random.Range(2000, 50000), Type = RankType.WorldBest };
		this.Controller.OnArrivalFeedbackLine(linedata, localPositionY);
		SpawnFeedbackArrival(linedata, Vector3.zero);
	}
}
