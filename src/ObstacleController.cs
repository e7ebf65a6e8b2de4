/*
 * Builds and runs the scrolling rows of obstacles for a map. ProcessInitialize must run first: it
 * turns the map's obstacle table into pooled templates, loads their effects and the pattern group,
 * places the Start obstacle on row 0 and fills the screen, and only then sets IsInitialized, which
 * Update and FixedUpdate wait for. Each new row comes from SpawnNextObstacle, which asks
 * ObstaclePatternHelper for a pattern by player distance and picks a column from a short history
 * of recent columns, with one-shot reservations steering the following row. Spawning runs through
 * SpawnSequentialObstacle, then SpawnObstacle, then SpawnObstacleInternal, and FixedUpdate
 * despawns obstacles that fall to ObstacleExitY.
 */
using System;
using UnityEngine;
using TemplateTable;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class ObstacleController : GameControlObject
{
    /// <summary>
    /// Live obstacles in spawn order. DespawnObstacle takes a position in this list, so any loop
    /// that removes from it runs backwards.
    /// </summary>
    List<ObstacleBase> _obstacles = new List<ObstacleBase>();

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Y of the next row to spawn. It drops by WallSpeed.y per spawned row, and a row is spawned
    /// whenever it is still at or above the wall's y.
    /// </summary>
    float _nextObstacleSpawnPosition;
    /// <summary>
    /// Column history with the newest at index 0, capped at 10 entries by SpawnSequentialObstacle;
    /// reservations and same-column patterns read from it.
    /// </summary>
    List<int> _prevObstacleColumnIndexList = new List<int>();

    // obstacleLoad templates
    List<int> _obstacleTemplates = new List<int>();
    /// <summary>
    /// Pool keyed by obstacle id, filled with one inactive template per table entry in
    /// InitializeObstacleTempletes.
    /// </summary>
    GameObjectPool<int> _obstaclePool = new GameObjectPool<int>();

    /// <summary>
    /// Row given to the last sequential spawn; starting at -1 makes the first spawn land on row 0.
    /// </summary>
    int _obstacleRowIndex;
    public int ObstacleRowIndex
    {
        get { return _obstacleRowIndex; }
    }

    /// <summary>
    /// Reserved history offset for the next column: a value k above zero makes the next row reuse
    /// _prevObstacleColumnIndexList[k - 1]. Zero or -1 means no reservation.
    /// </summary>
    int _reserveNextSameColumnIndex;
    /// <summary>
    /// Reserved candidate ids for the next pattern, used once and then set back to null by
    /// GetNextObstaclePattern.
    /// </summary>
    int[] _reserveNextObstacleIds;

    TemplateTable<int, MapObstacle> _mapObstacleTable = new TemplateTable<int, MapObstacle>();

    MapObstaclePatternGroup _mapObstaclePatternGroup;
    ObstaclePatternHelper _obstaclePatternHelper;


    public IEnumerator ProcessInitialize()
    {
        // Templates must exist in the pool before any spawn below can call _obstaclePool.Get.
        yield return StartCoroutine(InitializeObstacleTempletes());
        
        InitializeObstaclePattern();

        _obstacleRowIndex = -1;
        // With the row index at -1, the Start obstacle takes row 0; it is marked visited so the
        // row-search methods skip it by default.
        var obstacle = SpawnSequentialObstacle((int)ObstacleIds.Start, 0, 1);
        obstacle.SetVisit(true);


        SpawnStartObstacles();

        IsInitialized = true;
    }

    IEnumerator InitializeObstacleTempletes()
    {
        // The table name is built from the current map id, so each map has its own obstacle set.
        G.ResourceManager.LoadDataTable(string.Format("Map/Map.Obstacle.{0}", G.GameStartInfo.MapId), ref _mapObstacleTable, true);

        var effectNames = new HashSet<string>();

        foreach (var mapObstacle in _mapObstacleTable.Values)
        {
            // The template stays inactive; SpawnObstacleInternal activates each pooled copy.
            var go = new GameObject();
            go.SetActive(false);

            var obstacle = go.AddComponent<ObstacleBase>();
            obstacle.Data = mapObstacle.Data;
            // An entry with no prefab names gets an empty child as its model, so ActiveModel is
            // never left unset.
            if (mapObstacle.ModelPrefabNames == null)
            {
                var model = new GameObject();
                model.transform.parent = go.transform;
                obstacle.ActiveModel = model;
            }
            else
            {
                var modelList = new List<GameObject>();

                foreach (var modelPrefabName in mapObstacle.ModelPrefabNames)
                {
                    ResourceRequest<GameObject> request = new ResourceRequest<GameObject>()
                    {
                        Name = modelPrefabName
                    };

                    // Each prefab is loaded from an asset bundle one at a time, and the coroutine
                    // waits for each load before it instantiates the model.
                    yield return StartCoroutine(AssetBundleManager.ProcessLoadGameResource(request));
                    if (request.Result == null)
                    {
                        Debug.LogError("Load ObstalceModel Load Error! : " + modelPrefabName);
                    }

                    var model = request.Result;
                    model = Instantiate(model);
                    model.ReApplyShader();
                    model.transform.parent = go.transform;
                    modelList.Add(model);
                }
                obstacle.Models = modelList.ToArray();
                // The first listed prefab is the model shown until a behaviour calls SetModel.
                obstacle.ActiveModel = modelList[0];
            }

            // Effect names from every behaviour that lists resources go into one set, so each
            // effect loads once for the whole map.
            foreach( var behavior in mapObstacle.Behaviours )
            {
                var obstacleEffectResource = behavior as IMapObstacleEffectResources;
                if (obstacleEffectResource != null)
                {
                    var obstacleEffectNames = obstacleEffectResource.GetUsedResources();
                    if (obstacleEffectNames != null)
                    {
                        foreach (var effectName in obstacleEffectResource.GetUsedResources())
                        {
                            if (!string.IsNullOrEmpty(effectName) && !effectNames.Contains(effectName))
                            {
                                effectNames.Add(effectName);
                            }
                        }
                    }
                }
            }

            // Registers the template under its table id; the final argument is 1.
            _obstaclePool.AddTemplate(go, mapObstacle.Id, 1);
            _obstacleTemplates.Add(mapObstacle.Id);
        }

        // Effects are loaded only after all templates are built, in one batch.
        yield return StartCoroutine(Controller.Effect.LoadEffects(effectNames.ToArray()));
    }

    void InitializeObstaclePattern()
    {
        // The pattern group depends on both the map id and the game mode.
        _mapObstaclePatternGroup = G.ResourceManager.LoadData<MapObstaclePatternGroup>(string.Format("Map/Map.Obstacle.Pattern.{0}.{1}", G.GameStartInfo.MapId, G.GameSettings.GameMode));
        
        _obstaclePatternHelper = new ObstaclePatternHelper();
        _obstaclePatternHelper.Initialize(_mapObstaclePatternGroup);
    }

    public override void StartGame()
    {
        foreach (var obstacle in _obstacles)
        {
            obstacle.OnStartGame();
        }
    }

    /// <summary>
    /// Places the opening rows from ObstacleStartY downward. With no fixed list, the first row is a
    /// DefaultSmall in column 0, which SpawnObstacleInternal turns into DefaultBig. With a fixed
    /// list, Item1 of each tuple is passed as the obstacle id and Item2 as the column. Either way,
    /// patterned rows then fill the rest of the screen.
    /// </summary>
    public void SpawnStartObstacles(Tuple<int, int>[] fixedObstacleIds = null)
    {
        _nextObstacleSpawnPosition = G.GameSettings.ObstacleStartY;

        if ( fixedObstacleIds == null )
        {
            SpawnSequentialObstacle((int)ObstacleIds.DefaultSmall, 0, 1);

            _prevObstacleColumnIndexList.Add(0);
        }



        if ( fixedObstacleIds != null )
        {
            if ( fixedObstacleIds.Length > 0 )
            {
                for ( var i=0; i< fixedObstacleIds.Length; i++ )
                {
                    // Existing obstacles are told the row changed before each new row is added.
                    foreach (var obstacle in _obstacles)
                    {
                        obstacle.OnRowChanged();
                    }

                    var rowIndex = fixedObstacleIds[i].Item1;
                    var columnindex = fixedObstacleIds[i].Item2;

                    SpawnSequentialObstacle(rowIndex, columnindex, 1);
                    _nextObstacleSpawnPosition -= G.GameSettings.WallSpeed.y;
                }
            }
        }

        // Example: with ObstacleStartY 10, WallSpeed.y 2 and the wall at y 3, rows spawn while the
        // position is 10, 8, 6 and 4, which makes four rows, and the loop stops at 2.
        while (_nextObstacleSpawnPosition >= Controller.Background.WallPosition.y)
        {
            foreach (var obstacle in _obstacles)
            {
                obstacle.OnRowChanged();
            }

            SpawnNextObstacle();
            _nextObstacleSpawnPosition -= G.GameSettings.WallSpeed.y;
        }
    }

    /// <summary>
    /// Resets generation to continue from the player's row. The history is set back to a single 0,
    /// reservations are dropped, and the row counter is set to the player's row so the next
    /// sequential spawn goes one row past it. Every obstacle not on the player's row is removed.
    /// </summary>
    public void ClearObstacles()
    {
        _prevObstacleColumnIndexList.Clear();
        _prevObstacleColumnIndexList.Add(0);
        _reserveNextSameColumnIndex = -1;
        _reserveNextObstacleIds = null;

        _obstacleRowIndex = Controller.Player.RowIndex;

        // Runs backwards so RemoveAt inside DespawnObstacle does not shift entries that are still
        // to be checked.
        for ( var i= _obstacles.Count - 1; i >= 0; i-- )
        {
            var o = _obstacles[i];
            if ( o.RowIndex != Controller.Player.RowIndex )
            {
                DespawnObstacle(i);
            }
        }
    }

    protected void Update()
    {
        if (!IsInitialized)
        {
            return;
        }

        for (var i = 0; i < _obstacles.Count; i++)
        {
            _obstacles[i].UpdateObstacle();
        }
    }

    protected void FixedUpdate()
    {
        if (!IsInitialized)
        {
            return;
        }

        for (var i = 0; i < _obstacles.Count; i++)
        {
            _obstacles[i].FixedUpdateObstacle();
        }

        // At most one new row is spawned per fixed step, unlike the loop in SpawnStartObstacles.
        if (_nextObstacleSpawnPosition >= Controller.Background.WallPosition.y)
        {
            SpawnNextObstacle();
            _nextObstacleSpawnPosition -= G.GameSettings.WallSpeed.y;
        }

        // Runs backwards because DespawnObstacle removes from _obstacles by position.
        for (int i = _obstacles.Count - 1; i >= 0; i--)
        {
            var obstacle = _obstacles[i];
            if (obstacle.transform.localPosition.y <= G.GameSettings.ObstacleExitY)
            {
                DespawnObstacle(i);
            }
        }
    }

    public void Move()
    {
        for (var i = 0; i < _obstacles.Count; i++)
        {
            _obstacles[i].OnRowChanged();
        }
    }

    /// <summary>
    /// The argument is a position in _obstacles. OnDespawn runs before the object goes back to the
    /// pool.
    /// </summary>
    void DespawnObstacle(int obstacleId)
    {
        var obstacle = _obstacles[obstacleId];
        obstacle.OnDespawn();

        _obstacles.RemoveAt(obstacleId);
        _obstaclePool.Remove(obstacle.gameObject);
    }

    /// <summary>
    /// Picks the pattern and column for the next row, then stores reservations that steer the row
    /// after it. A pattern with SameColumn reuses the last column and does not call
    /// GetNextColumnIndex, so a pending column reservation stays in place for a later row.
    /// </summary>
    void SpawnNextObstacle()
    {
        var distance = Controller.Player.Distance;
        var nextObstaclePattern = GetNextObstaclePattern(distance);

        int nextObstacleColumnIndex = nextObstaclePattern.SameColumn 
            ? _prevObstacleColumnIndexList[0] 
            : GetNextColumnIndex(distance);


        // Stores a history offset for a later row; GetNextColumnIndex reads it as
        // _prevObstacleColumnIndexList[offset - 1].
        if (nextObstaclePattern.IsNextObstacleSameColumn > 0)
        {
            _reserveNextSameColumnIndex = nextObstaclePattern.IsNextObstacleSameColumn;
        }

        if (nextObstaclePattern.IncludeNextObstacleIds != null)
        {
            _reserveNextObstacleIds = _obstaclePatternHelper.GetIncludeNextObstacleIds(distance, nextObstaclePattern);
        }

        ObstacleBase spawnedObstacle;
        int spawndSubObstacleId = 0;

        // In game mode 1, trap and lake patterns are not placed directly: a safe obstacle is
        // placed and the original id becomes the candidate sub obstacle.
        if (G.GameSettings.GameMode == 1 && (nextObstaclePattern.ObstacleId == (int)ObstacleIds.Trap || nextObstaclePattern.ObstacleId == (int)ObstacleIds.Lake))
        {
            var prevNextObstaclePattern = nextObstaclePattern;
            var safeObstacleIds = _obstaclePatternHelper.GetSafeObstacleIds(distance);
            // The replacement pattern is drawn only from the ids GetSafeObstacleIds returns for
            // this distance.
            nextObstaclePattern = _obstaclePatternHelper.GetNextObstaclePattern(safeObstacleIds);

            spawnedObstacle = SpawnSequentialObstacle(nextObstaclePattern.ObstacleId, nextObstacleColumnIndex, 1);

            // The big blocks are never given a sub obstacle.
            if (spawnedObstacle.Id != (int)ObstacleIds.DefaultBig && spawnedObstacle.Id != (int)ObstacleIds.SafeBig)
            {
                spawndSubObstacleId = prevNextObstaclePattern.ObstacleId;
            }
        }
        else
        {
            spawnedObstacle = SpawnSequentialObstacle(nextObstaclePattern.ObstacleId, nextObstacleColumnIndex, 1);

            if (nextObstaclePattern.SubPatterns != null)
            {
                if (spawnedObstacle.Id != (int)ObstacleIds.DefaultBig && spawnedObstacle.Id != (int)ObstacleIds.SafeBig)
                {
                    spawndSubObstacleId = _obstaclePatternHelper.GetSubObstcleId(nextObstaclePattern, distance);
                }
            }
        }

        if (spawndSubObstacleId > 0)
        {
            // A lake is never placed as a sub obstacle because there is no free space around it.
            if (spawndSubObstacleId != (int)ObstacleIds.Lake)
            {   // canon도 같이 출연할 수 있지만, 주변 공간이 확보되지 않기 때문에 강제로 참
                // The sub obstacle goes in the neighbouring column, pushed inward at either edge
                // and chosen at random in between.
                int subObstacleColumnIndex;

                if (spawnedObstacle.ColumnIndex == G.GameSettings.ObstacleIndexMin)
                {
                    subObstacleColumnIndex = G.GameSettings.ObstacleIndexMin + 1;
                }
                else if (spawnedObstacle.ColumnIndex == G.GameSettings.ObstacleIndexMax)
                {
                    subObstacleColumnIndex = G.GameSettings.ObstacleIndexMax - 1;
                }
                else
                {
                    subObstacleColumnIndex = spawnedObstacle.ColumnIndex + (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
                }

                // Placed with SpawnObstacle, not SpawnSequentialObstacle, so it shares the main
                // obstacle's row and leaves the row counter and column history unchanged.
                // fixCenterObstacle is false, so its id is never swapped between small and big.
                SpawnObstacle(spawndSubObstacleId, spawnedObstacle.RowIndex, subObstacleColumnIndex, 1, false);

                // The next row is forced into history entry 0, which is the main obstacle's
                // column, and restricted to safe ids.
                _reserveNextSameColumnIndex = 1;
                _reserveNextObstacleIds = _obstaclePatternHelper.GetSafeObstacleIds(distance);
            }
        }
    }

    /// <summary>
    /// A pending reservation wins and is used up. Otherwise a percentage roll against
    /// GetSameColumnRate may repeat the last column. Failing that, a column one step either side of
    /// the last one, or the same one, is drawn and clamped to the allowed range.
    /// </summary>
    int GetNextColumnIndex(int distance)
    {
        if (_reserveNextSameColumnIndex > 0)
        {
            var nextIndex = _prevObstacleColumnIndexList[_reserveNextSameColumnIndex - 1];
            _reserveNextSameColumnIndex = 0;
            return nextIndex;
        }
        
        var rate = _obstaclePatternHelper.GetSameColumnRate(distance);
        // The rate is a percentage: a rate of 30 repeats the column when the roll lands below 30
        // out of 100.
        if (UnityEngine.Random.Range(0f, 100f) < rate)
        {
            return _prevObstacleColumnIndexList[0];
        }

        int fromIndex = Math.Max(_prevObstacleColumnIndexList[0] - 1, G.GameSettings.ObstacleIndexMin);
        int toIndex = Math.Min(_prevObstacleColumnIndexList[0] + 1, G.GameSettings.ObstacleIndexMax);


        // The integer form of Random.Range excludes its upper bound, hence the +1. Example: with a
        // column range of -1 to 1 and a last column of 1, this draws from 0 to 1.
        return UnityEngine.Random.Range(fromIndex, toIndex + 1);
    }

    ObstaclePattern GetNextObstaclePattern(int distance)
    {
        // Reserved ids apply to one row only and are then dropped.
        if (_reserveNextObstacleIds != null)
        {
            var nextObstaclePattern = _obstaclePatternHelper.GetNextObstaclePattern(_reserveNextObstacleIds);
            _reserveNextObstacleIds = null;
            return nextObstaclePattern;
        }

        return _obstaclePatternHelper.GetNextObstaclePattern(distance);
    }

    /// <summary>
    /// Swaps whatever sits at the given row and column for a new obstacle marked visited. A Start
    /// obstacle found there is returned unchanged. The row counter and column history are not
    /// touched.
    /// </summary>
    public ObstacleBase ReplaceObstacle(int obstacleId, int row, int column)
    {
        var found = _obstacles.FindIndex(p => p.RowIndex == row && p.ColumnIndex == column);

        if (found >= 0)
        {
            var o = _obstacles[found];

            //시작하자마자 불렀을 경우.
            if (o.Id == (int)ObstacleIds.Start)
                return o;

            DespawnObstacle(found);
        }

        var newObstacle = SpawnObstacle(obstacleId, row, column, 1);
        newObstacle.SetVisit(true);

        return newObstacle;
    }

    /// <summary>
    /// The row counter moves forward before the spawn, so the obstacle takes the new row, and its
    /// column becomes history entry 0.
    /// </summary>
    ObstacleBase SpawnSequentialObstacle(int obstacleId, int obstacleColumnIndex, int rowCount)
    {
        _obstacleRowIndex += rowCount;
        var spawnedObstacle = SpawnObstacle(obstacleId, _obstacleRowIndex, obstacleColumnIndex, rowCount);

        _prevObstacleColumnIndexList.Insert(0, obstacleColumnIndex);
        if (_prevObstacleColumnIndexList.Count > 10)
        {
            _prevObstacleColumnIndexList.RemoveRange(10, _prevObstacleColumnIndexList.Count - 10);
        }

        return spawnedObstacle;
    }
    
    /// <summary>
    /// When the obstacle has a ToggleObstacleBehaviour, a twin with the same id is placed next to
    /// it (pushed inward at the edges, random side otherwise) and the two are linked as main and
    /// sub. The twin is not added to the column history.
    /// </summary>
    ObstacleBase SpawnObstacle(int obstacleId, int rowIndex, int columnIndex, int rowCount, bool fixCenterObstacle = true)
    {
        var obstacle = SpawnObstacleInternal(obstacleId, rowIndex, columnIndex, rowCount, fixCenterObstacle);

        var mainToggleObstacleBehaviour = obstacle.GetObstacleBehaviour<ToggleObstacleBehaviour>();
        if ( mainToggleObstacleBehaviour != null )
        {
            int subColumIndex;
            if (columnIndex == G.GameSettings.ObstacleIndexMin)
            {
                subColumIndex = columnIndex + 1;
            }
            else if ( columnIndex == G.GameSettings.ObstacleIndexMax)
            {
                subColumIndex = columnIndex - 1;
            }
            else
            {
                subColumIndex = UnityEngine.Random.Range(0, 2) == 0 ? columnIndex + 1 : columnIndex - 1;
            }

            var subObstacle = SpawnObstacleInternal(obstacleId, rowIndex, subColumIndex, rowCount, fixCenterObstacle);

            mainToggleObstacleBehaviour.SetMainToggle(subObstacle);
            subObstacle.GetObstacleBehaviour<ToggleObstacleBehaviour>().SetSubToggle(obstacle);
        }

        return obstacle;
    }

    ObstacleBase SpawnObstacleInternal(int obstacleId, int rowIndex, int columnIndex, int rowCount, bool fixCenterObstacle = true)
    {
        // effectY cancels ObstacleStartY from the start position passed below, which works out to
        // CharacterStartingPoint.y + WallSpeed.y * (rowIndex + rowCount - 1). Example: rowIndex 3,
        // rowCount 1, WallSpeed.y 2 and a starting y of 1 give 1 + 2 * 3 = 7.
        var effectY = G.GameSettings.ObstacleStartY - G.GameSettings.WallSpeed.y * (rowIndex - 1);

        // In column 0 the small blocks become their big ones; in any other column the swap
        // goes the other way.
        if (fixCenterObstacle)
        {
            if (columnIndex == 0 && obstacleId == (int)ObstacleIds.DefaultSmall)
            {
                obstacleId = (int)ObstacleIds.DefaultBig;
            }

            if (columnIndex != 0 && obstacleId == (int)ObstacleIds.DefaultBig)
            {
                obstacleId = (int)ObstacleIds.DefaultSmall;
            }

            if ( columnIndex == 0 && obstacleId == (int)ObstacleIds.SafeSmall )
            {
                obstacleId = (int)ObstacleIds.SafeBig;
            }

            if ( columnIndex != 0 && obstacleId == (int)ObstacleIds.SafeBig )
            {
                obstacleId = (int)ObstacleIds.SafeSmall;
            }
        }

        // The id used here is the one after the small and big swap above, so the pool and the
        // table lookup get the adjusted id.
        var go = _obstaclePool.Get(obstacleId);
        go.SetActive(true);
        go.transform.parent = gameObject.transform;
        go.name = obstacleId.ToString();

        var obstacle = go.GetComponent<ObstacleBase>();

        _obstacles.Add(obstacle);

        // In game mode 1, on episode index 0 and while the player's distance is under 10000, every
        // obstacle except Start gets a guide behaviour, added before the table's behaviours.
        if (G.GameSettings.GameMode == 1)
        {
            if (G.GameStartInfo.EpisodeIndex == 0)
            {
                if (Controller.Player.Distance < 10000)
                {
                    if (obstacleId != (int)ObstacleIds.Start)
                    {
                        obstacle.AddBehaviour(new GuideObstacleBehaviour(new GuideObstacleBehaviourDesc()));
                    }
                }
            }
        }

        var mapObstacle = _mapObstacleTable[obstacleId];
        foreach (var behaviourDesc in mapObstacle.Behaviours)
        {
            // Each behaviour class is found by its type name and built with its descriptor as the
            // single constructor argument, so every behaviour type needs a constructor that takes
            // its descriptor.
            var behaviourType = Type.GetType(behaviourDesc.GetBehaviourName());
            var behaviour = Activator.CreateInstance(behaviourType, behaviourDesc) as ObstacleBehaviour;
            obstacle.AddBehaviour(behaviour);
        }

        // The row passed is the last row the obstacle covers, rowIndex + rowCount - 1. Behaviours
        // are added before Initialize, then OnSpawn and OnSpawnLate run in that order.
        obstacle.Initialize(this, obstacleId, columnIndex, mapObstacle.Data.ColumnSize, rowIndex + rowCount - 1, new Vector2(0, G.GameSettings.ObstacleStartY + G.GameSettings.CharacterStartingPoint.y + G.GameSettings.WallSpeed.y * rowCount - effectY));
        obstacle.OnSpawn();

        obstacle.OnSpawnLate();

        return obstacle;
    }

    public ObstacleBase GetStartObstacle()
    {
        return _obstacles.FirstOrDefault(p => p.Id == (int)ObstacleIds.Start);
    }

    /// <summary>
    /// Returns the obstacle on the lowest row at or after rowIndex, or null. With checkVisit,
    /// visited obstacles are skipped; with checkSafe, unsafe ones are skipped. On a tie in row, the
    /// first in spawn order is kept.
    /// </summary>
    public ObstacleBase GetNextObstacle(int rowIndex, bool checkVisit = true, bool checkSafe = false)
    {
        if (_obstacles.Count == 0)
        {
            return null;
        }

        ObstacleBase nextObstacle = null;

        foreach (var o in _obstacles)
        {
            if ( o.RowIndex >= rowIndex )
            {
                if (nextObstacle == null || o.RowIndex < nextObstacle.RowIndex)
                {
                    if( (checkVisit && o.IsVisit) == false)
                    {
                        if( (checkSafe && !o.IsSafe()) == false)
                        {
                            nextObstacle = o;
                        }
                    }
                }
            }
        }

        return nextObstacle;
    }

    readonly List<ObstacleBase> _tempNextObstacles = new List<ObstacleBase>();

    /// <summary>
    /// Returns every qualifying obstacle on the lowest qualifying row, or null if there is none.
    /// The list is one shared instance that is cleared on each call, so callers must not keep it
    /// across calls.
    /// </summary>
    public List<ObstacleBase> GetNextObstacles(int rowIndex, bool checkVisit = true, bool checkSafe = false)
    {
        if (_obstacles.Count == 0)
        {
            return null;
        }

        _tempNextObstacles.Clear();

        ObstacleBase nextObstacle = null;

        foreach (var o in _obstacles)
        {
            if (o.RowIndex >= rowIndex)
            {
                if (checkVisit == true && o.IsVisit == true)
                {
                    continue;
                }

                if (checkSafe == true && o.IsSafe() == false)
                {
                    continue;
                }

                if ( nextObstacle == null || o.RowIndex < nextObstacle.RowIndex )
                {
                    _tempNextObstacles.Clear();
                    nextObstacle = o;
                    _tempNextObstacles.Add(nextObstacle);
                }
                else if ( o.RowIndex == nextObstacle.RowIndex )
                {
                    nextObstacle = o;
                    _tempNextObstacles.Add(nextObstacle);
                }
            }
        }

        if (nextObstacle == null)
        {
            return null;
        }

        return _tempNextObstacles;
    }

    readonly List<ObstacleBase> _tempAllObstacles = new List<ObstacleBase>();

    /// <summary>
    /// Returns every qualifying obstacle at or after rowIndex in one shared, reused list. It is
    /// null only when there are no obstacles at all, and empty when none qualify.
    /// </summary>
    public List<ObstacleBase> GetAllObstacles(int rowIndex, bool checkVisit = true, bool checkSafe = false)
    {
        if (_obstacles.Count == 0)
        {
            return null;
        }

        _tempAllObstacles.Clear();

        foreach (var o in _obstacles)
        {
            if (o.RowIndex >= rowIndex)
            {
                if (checkVisit == true && o.IsVisit == true)
                {
                    continue;
                }

                if( checkSafe == true && o.IsSafe() == false)
                {
                    continue;
                }

                _tempAllObstacles.Add(o);
            }
        }

        return _tempAllObstacles;
    }

    /// <summary>
    /// Marking as visited covers rows up to and including rowIndex; unmarking covers rows from
    /// rowIndex on, so row rowIndex is affected both ways.
    /// </summary>
    public void VisitObstacles(int rowIndex, bool visit)
    {
        if ( visit )
        {
            foreach (var o in _obstacles)
            {
                if (o.RowIndex <= rowIndex)
                {
                    o.SetVisit(true);
                }
            }
        }
        else
        {
            foreach (var o in _obstacles)
            {
                if (o.RowIndex >= rowIndex)
                {
                    o.SetVisit(false);
                }
            }
        }
    }

    int GetRandomObstacle()
    {
        var obstacleId = _obstacleTemplates[UnityEngine.Random.Range(0, _obstacleTemplates.Count - 2)];

        return obstacleId;
    }
}
