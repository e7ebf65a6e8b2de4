using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

using UnityEngine;
using Random = UnityEngine.Random;

public class ItemController : GameControlObject {
    // 아이템 셋팅의 템플릿 리스트
    private readonly List<GameItem> _itemTemplates = new List<GameItem>();
    // 아이템 셋팅의 템플릿 맵
    private readonly Dictionary<string, GameItem> _itemTemplateMap = new Dictionary<string, GameItem>();
    // 아이템 스폰 거리 리스트
    private readonly List<string> _itemSpawnDistanceList = new List<string>();
    // 아이템 스폰 거리 맵
    private readonly Dictionary<string, List<int>> _itemSpawnDistanceMap = new Dictionary<string, List<int>>();
    // 전체 아이템 리스트
    private readonly List<GameItem> _items = new List<GameItem>();
    // 다음 서브 아이템 리스트
    private readonly List<string> _nextSubItems = new List<string>();
    // 아이템 데이터 맵
    private readonly Dictionary<string, GameItemData> _itemDataMap = new Dictionary<string, GameItemData>();
    // 아이템 풀
    private readonly GameObjectPool<string> _itemPool = new GameObjectPool<string>();

    private GameObject _smallGoldTemplate;

    // 서브 아이템 로우 인덱스
    public int SubItemRowIndex { get; private set; }

    public IEnumerator ProcessInitialize()
    {
        // Templates must be loaded before the data map is applied to them below.
        yield return StartCoroutine(Load());

        // load item data
        var fileName = "Map/GameItemData";
        var gameItemDatas = G.ResourceManager.LoadData<GameItemData[]>(fileName);
        foreach (var gameItemData in gameItemDatas)
        {
            // Add throws on a duplicate Id. A template whose Name has no entry in the data map
            // makes the lookup below throw.
            _itemDataMap.Add(gameItemData.Id, gameItemData);
        }

        // These bonuses change the item data before the loop below hands it to the templates, so
        // the first spawn distances already use them.
        SetTreasureBonus(GameItem.Type.RandomBox, TreasureType.RandomBoxSpawnBonusRate);
        SetTreasureBonus(GameItem.Type.BigGold, TreasureType.BigGoldSpawnBonusRate);

        foreach (var item in _itemTemplates)
        {

            item.Initialize(_itemDataMap[item.Name]);

            _itemPool.AddTemplate(item.gameObject, item.Name);

            _itemTemplateMap.Add(item.Name, item);
            _itemSpawnDistanceList.Add(item.Name);

            // Only the first template with a given ShowDistanceKey seeds the shared distance list.
            // Later templates that use the same key reuse it.
            if (string.IsNullOrEmpty(item.Data.ShowDistanceKey) == false && _itemSpawnDistanceMap.ContainsKey(item.Data.ShowDistanceKey) == false)
            {
                if (item.Data.ForceSpawnDistances != null && item.Data.ForceSpawnDistances.Length > 0)
                {
                    foreach (var forceSpawnDistance in item.Data.ForceSpawnDistances)
                    {
                        AddSpawnMap(item.Data.ShowDistanceKey, forceSpawnDistance);
                    }
                }

                else
                {
                    // The first spawn distance is aligned to ShowDistanceMinLimit's position
                    // inside a ShowDistanceMax window. Example: limit 120, min 20, max 50 gives
                    // remainder 20, so the distance is 120 + Random.Range(0, 30), in 120..149.
                    // Because the int Range excludes its upper bound, the result stays below the
                    // next window start of 150.
                    var minRemind = item.Data.ShowDistanceMinLimit % item.Data.ShowDistanceMax;
                    var spawnDistance = item.Data.ShowDistanceMinLimit
                                        + Random.Range(Mathf.Max(item.Data.ShowDistanceMin - minRemind, 0), item.Data.ShowDistanceMax - minRemind);

                    AddSpawnMap(item.Data.ShowDistanceKey, spawnDistance);
                }
            }
        }

        // sort by priority
        _itemSpawnDistanceList.Sort((x, y) => _itemTemplateMap[y].Data.ShowPriority.CompareTo(_itemTemplateMap[x].Data.ShowPriority));
    }

    private void AddSpawnMap(string showDistanceKey, int distance)
    {
        List<int> spawnDistances;
        if (_itemSpawnDistanceMap.TryGetValue(showDistanceKey, out spawnDistances) == false)
        {
            spawnDistances = new List<int>();
            _itemSpawnDistanceMap.Add(showDistanceKey, spawnDistances);
        }

        spawnDistances.Add(distance);
    }

    /// <summary>
    /// A key that was never seeded is only logged; nothing is added for it.
    /// </summary>
    private void AddSpawnMapCount(string showDistanceKey, int count = 1)
    {
        List<int> spawnDistances;
        if (_itemSpawnDistanceMap.TryGetValue(showDistanceKey, out spawnDistances) == false)
        {
            Debug.LogError("ShowDistanceKey Not Found: " + showDistanceKey);
            return;
        }

        for (int i = 0; i < spawnDistances.Count; i++)
        {
            // This shifts every queued distance for the key, not only the next one, so their
            // spacing is kept.
            spawnDistances[i] += count;
        }
    }

    private void SetTreasureBonus(GameItem.Type itemType, TreasureType treasureType)
    {
        var bonus = G.GameStartInfo.GetTreasureValue(treasureType);
        // A zero bonus leaves the item data untouched.
        if (Math.Abs(bonus) < float.Epsilon)
        {
            return;
        }

        if (itemType == GameItem.Type.RandomBox)
        {
            // Bonus RandomBox Spawn Percent
            foreach (var keyValuePair in _itemDataMap)
            {
                if (keyValuePair.Value.ItemType == itemType)
                {
                    // The RandomBox bonus is a percentage cut to ShowDistanceMax, which shortens
                    // the gap between boxes. Example: a 20 bonus turns a max of 50 into (int)(0.8
                    // * 50) = 40. Other item types instead add bonus/100 to ShowRate.
                    keyValuePair.Value.ShowDistanceMax = (int)((1f - bonus * 0.01f) * keyValuePair.Value.ShowDistanceMax);
                }
            }
        }
        else
        {
            foreach (var keyValuePair in _itemDataMap)
            {
                if (keyValuePair.Value.ItemType == itemType)
                {
                    keyValuePair.Value.ShowRate += bonus * 0.01f;
                }
            }
        }
    }

    private IEnumerator AddTemplate(string itemName)
    {
        var request = new ResourceRequest<GameObject>() { Name = itemName };
        yield return StartCoroutine(AssetBundleManager.ProcessLoadGameResource<GameObject>(request));

        _itemTemplates.Add(request.Result.GetComponent<GameItem>());

        request.Result.SetActive(false);
    }

    private IEnumerator Load()
    {
        yield return StartCoroutine(AddTemplate("BigGold"));
        yield return StartCoroutine(AddTemplate("Gold"));
        yield return StartCoroutine(AddTemplate("GoldParty"));
        yield return StartCoroutine(AddTemplate("Dash"));
        if (G.GameSettings.IsSpawnHeart)
        {
            yield return StartCoroutine(AddTemplate("Heart"));
        }
        yield return StartCoroutine(AddTemplate("Magnetic"));
        yield return StartCoroutine(AddTemplate("RandomBox"));

        _smallGoldTemplate = new GameObject();
        _smallGoldTemplate.SetActive(false);
        _smallGoldTemplate.name = "small_gold";
        var spriteRenderer = _smallGoldTemplate.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = AssetBundleManager.LoadGameResource<Sprite>("item_gold_01");
        spriteRenderer.sortingLayerName = SortingLayer.Item.GetName();
        _smallGoldTemplate.transform.SetLocalScale(0.8f);

        _itemPool.AddTemplate(_smallGoldTemplate, "small_gold");
    }

    protected void FixedUpdate()
    {
        if (Controller == null || Controller.IsInitialized == false)
        {
            return;
        }

        // The loop runs backwards because Despawn removes entries from _items during the
        // iteration.
        for (var i = _items.Count - 1; i >= 0; i--)
        {
            var item = _items[i];

            if (item.IsRemoved
                || item.transform.localPosition.y < G.GameSettings.GameItemExitY)
            {
                Despawn(i);
            }
        }
    }

    public GameItem SpawnItem(string itemName, GameObject targetGo, Vector2 positionOffset = default(Vector2))
    {
        var item = _itemPool.Get(itemName).GetComponent<GameItem>();

        // item data init
        item.Initialize(_itemDataMap[item.Name]);

        // The item is tilted to match the camera's X rotation, so sprites face the camera.
        item.transform.SetLocalRotationX(Camera.main.transform.localRotation.eulerAngles.x);

        // 오브젝 팔로우 모듈 구현
        // 타겟 오브젝트를 중심으로 팔로잉 
        ObjectFollowBehaviour.Initialize(item.gameObject, targetGo.transform, positionOffset + item.Data.PositionOffset, () => item.Position);

        // MonoBehaviour 사용 on
        foreach (var monoBehaviour in item.GetComponentsInChildren<MonoBehaviour>())
        {
            monoBehaviour.enabled = true;
        }

        // GameItem.Type.Gold, Type.BigGold, Type.Heart, Type.GoldParty, Type.RandomBox
        if (item.Data.ItemType == GameItem.Type.Gold
            || item.Data.ItemType == GameItem.Type.BigGold
            || item.Data.ItemType == GameItem.Type.Heart
            || item.Data.ItemType == GameItem.Type.GoldParty
            || item.Data.ItemType == GameItem.Type.RandomBox)
        {
            // Collectable types are put back on the Game layer, because ItemDropToPosition
            // switched them to GameUi during a previous collection.
            var Transforms = item.GetComponentsInChildren<Transform>();
            foreach (var transform in Transforms)
            {
                transform.gameObject.layer = Layer.Game.ToInt();
            }
        }

        if (item.Data.ItemType == GameItem.Type.RandomBox)
        {
            // remove remind
            item.transform.SetLocalScale(_itemTemplateMap[item.Name].transform.localScale.x);
        }

        if (item.Data.ItemType == GameItem.Type.BigGold)
        {
            // bigGold color fix
            item.GetComponentInChildren<SpriteRenderer>().color = Color.white;
        }

        item.gameObject.SetActive(true);
        _items.Add(item);

        return item;
    }

    public void Despawn(GameItem item)
    {
        _items.Remove(item);
        _itemPool.Remove(item.gameObject);
    }

    public void Despawn(int itemIndex)
    {
        var item = _items[itemIndex];

        Despawn(item);
    }

    public void Jumped(JumpOption jumpOption)
    {
        // Rows passed during a dash or the start advantage shift every Dash spawn distance one row
        // later, so no Dash item is offered during these skipped rows.
        if (jumpOption.IsDash || Controller.Player.IsStartAdvantage)
        {
            foreach (var showDistanceKey in _itemSpawnDistanceList)
            {
                var itemData = _itemTemplateMap[showDistanceKey];
                if (itemData.Data.ItemType == GameItem.Type.Dash)
                {
                    AddSpawnMapCount(itemData.Data.ShowDistanceKey);
                }
            }
        }
    }

    public string GetNextItem(int rowIndex)
    {
        // No items are handed out during the start advantage.
        if (Controller.Player.IsStartAdvantage)
        {
            return string.Empty;
        }

        // 규칙에 의해 아이템 풀에서 다음 아이템을 랜덤 결정
        var choiceList = new List<GameItem>();

        var priority = 0;
        // The list is sorted by descending ShowPriority, so the first item that qualifies fixes
        // the priority. The loop stops at the first qualifying item of another priority, which
        // means only items sharing the highest qualifying priority compete.
        foreach (var showDistanceKey in _itemSpawnDistanceList)
        {
            var itemData = _itemTemplateMap[showDistanceKey];

            // An item qualifies on its ShowRate roll or when its earliest queued spawn distance
            // has been reached. An item that passes both checks is added twice, which doubles its
            // weight in the random pick below.
            if (Random.Range(0f, 1f) < itemData.Data.ShowRate)
            {
                if (choiceList.Count > 0 && priority != itemData.Data.ShowPriority)
                    break;

                priority = itemData.Data.ShowPriority;
                choiceList.Add(itemData);
            }

            if (string.IsNullOrEmpty(itemData.Data.ShowDistanceKey) == false
                && _itemSpawnDistanceMap[itemData.Data.ShowDistanceKey].First() <= rowIndex)
            {
                if (choiceList.Count > 0 && priority != itemData.Data.ShowPriority)
                    break;

                priority = itemData.Data.ShowPriority;
                choiceList.Add(itemData);
            }
        }

        // 아이템 선택
        if (choiceList.Count >= 1)
        {
            // 아이템을 랜덤으로 선택
            var item = choiceList[Random.Range(0, choiceList.Count)];

            if (string.IsNullOrEmpty(item.Data.ShowDistanceKey) == false)
            {
                // 다음 아이템 나오는 위치 설정
                var spawnDistances = _itemSpawnDistanceMap[item.Data.ShowDistanceKey];
                // Forced spawn distances are consumed in order. The last one remaining is never
                // removed; it is pushed forward instead, so the key always keeps a next distance.
                if (spawnDistances.Count >= 2)
                {
                    spawnDistances.RemoveAt(0);
                }
                else if (item.Data.IsNextAlwaysDistanceMax)
                {
                    _itemSpawnDistanceMap[item.Data.ShowDistanceKey][0] += item.Data.ShowDistanceMax -
                            _itemSpawnDistanceMap[item.Data.ShowDistanceKey][0] % item.Data.ShowDistanceMax;
                    _itemSpawnDistanceMap[item.Data.ShowDistanceKey][0] +=
                            Random.Range(item.Data.ShowDistanceMin, item.Data.ShowDistanceMax);
                }
                else
                {
                    _itemSpawnDistanceMap[item.Data.ShowDistanceKey][0] +=
                            Random.Range(item.Data.ShowDistanceMin, item.Data.ShowDistanceMax);
                }
            }

            return item.Name;
        }

        return string.Empty;
    }

    public string GetNextSubItem(int rowIndex)
    {
        if (Controller.Player.IsStartAdvantage)
        {
            return string.Empty;
        }

        if (_nextSubItems.Count > 0)
        {
            var rtnValue = _nextSubItems[0];
            _nextSubItems.RemoveAt(0);

            // SubItemRowIndex only moves forward; it tracks the furthest row that received a sub
            // item.
            if (SubItemRowIndex < rowIndex)
            {
                SubItemRowIndex = rowIndex;
            }

            return rtnValue;
        }

        return string.Empty;
    }

    public void AddItems(string itemName, int count)
    {
        var obstacles = Controller.Obstacle.GetAllObstacles(Controller.Player.RowIndex);

        // Items go to the nearest item obstacles first. Any count left over is queued and handed
        // out through GetNextSubItem on later rows.
        obstacles.Sort((x, y) => x.RowIndex.CompareTo(y.RowIndex));

        foreach (var obstacle in obstacles)
        {
            var itemBehaviour = obstacle.GetObstacleBehaviour<ItemObstacleBehaviour>();
            if (itemBehaviour == null)
            {
                continue;
            }

            if (count > 0)
            {
                if (SubItemRowIndex < obstacle.RowIndex)
                {
                    SubItemRowIndex = obstacle.RowIndex;
                }

                itemBehaviour.AppendItem(itemName);
                count--;
            }
            else
            {
                break;
            }
        }

        for (var i = 0; i < count; i++)
        {
            _nextSubItems.Add(itemName);
        }
    }

    public void AllItemDrop(float minY, float maxY, GameItem.Type type)
    {
        foreach (var item in _items)
        {
            var y = item.transform.position.y + item.Data.PositionOffset.y;

            if (y > minY && y < maxY && item.Data.ItemType == type)
            {
                Controller.OnDropItem(item);
            }
        }
    }

    public void DropItem(GameItem item, Vector2 tartgetPosition = default(Vector2))
    {
        // Dropping an item a second time is ignored, so one pickup never pays out twice.
        if (item.IsDrop)
        {
            return;
        }

        item.Drop();

        var shadow = item.GetComponent<ShadowBehaviour>();
        if (shadow != null)
        {
            shadow.Remove();
        }

        switch (item.Data.ItemType)
        {
            case GameItem.Type.Gold:
                StartCoroutine(GoldItemDrop(item, tartgetPosition, 1f));
                break;

            case GameItem.Type.BigGold:
                StartCoroutine(BigGoldItemDrop(item, tartgetPosition, 1f));
                break;

            case GameItem.Type.Heart:
                StartCoroutine(HeartItemDrop(item, tartgetPosition, 1f));
                break;

            case GameItem.Type.Dash:
                DashItemDrop(item, item.Data.Value);
                break;

            case GameItem.Type.Magnetic:
                MagneticItemDrop(item, 5f);
                break;

            case GameItem.Type.RandomBox:
                StartCoroutine(RandomBoxItemDrop(item, tartgetPosition, 1f));
                break;
        }
    }

    public void DropGold(Vector2 startPosition, Vector2 targetPosition, int count)
    {
        for (int i = 0; i < count; i++)
        {
            StartCoroutine(SpawnSmallGold(startPosition, targetPosition, 1f));
        }
    }

    private IEnumerator ItemDropToPosition(GameObject item, Vector2 targetPosition, float duration, float durationFix)
    {
        var shadowModule = item.GetComponent<ShadowBehaviour>();
        if (shadowModule != null)
        {
            shadowModule.enabled = false;
        }

        var followModule = item.GetComponent<ObjectFollowBehaviour>();
        if (followModule != null)
        {
            followModule.enabled = false;
        }

        var moveLoopModule = item.GetComponentInChildren<MoveLoopBehaviour>();
        if (moveLoopModule != null)
        {
            moveLoopModule.gameObject.transform.localPosition = Vector3.zero;
            moveLoopModule.enabled = false;
        }

        var position = Controller.Player.GameCharacter.transform.localPosition +
            CharacterExtension.GetCenterPosition(Controller.Player.GameCharacter.Data).ToVector3();
        var targetPositionVector3 = new Vector3(targetPosition.x, targetPosition.y);
        // The half distance sets the length of the control point offset. The jitter of 0.37699112
        // rad bends each path by up to about 21.6 degrees either way.
        var distance = Mathf.Sqrt(Mathf.Pow(targetPositionVector3.x - position.x, 2) + Mathf.Pow(targetPositionVector3.y - position.y, 2)) * 0.5f;
        var randomRange = 0.37699112f;
        var rad = Mathf.Atan2(targetPositionVector3.y - position.y, targetPositionVector3.x - position.x) + Random.Range(-randomRange, randomRange);
        var midPos = new Vector3(Mathf.Cos(rad) * distance, Mathf.Sin(rad) * distance);

        Vector3[] paths;
        // With the magnet active, the path starts at the player's centre point and takes 40%
        // longer.
        if (Controller.Player.GameCharacter.GetCondition(CharacterCondition.Type.Magnetic).Active())
        {
            duration *= 1.4f;
            paths = new[] { position, position + midPos, targetPositionVector3 };
        }
        else
        {
            paths = new[] { position + midPos, targetPositionVector3 };
        }

        // The random jitter can make the duration negative when the base duration is 0.25 or less.
        duration += Random.Range(-0.25f, 0.2f);

        item.transform.DOPath(paths, duration, PathType.CatmullRom, PathMode.Full3D)
            .SetEase(Ease.OutSine)
            .OnStart(() =>
            {
                // item draw time fix
                var Transforms = item.GetComponentsInChildren<Transform>();
                foreach (var transform in Transforms)
                {
                    transform.gameObject.layer = Layer.GameUi.ToInt();
                }
            })
            .SetUpdate(UpdateType.Fixed)
            .Play();

        // The wait uses the same jittered duration, so the caller resumes when the tween ends.
        yield return new WaitForSeconds(duration);
    }

    private IEnumerator ItemDropToHide(GameObject item, float duration)
    {
        var spriteRenderer = item.GetComponentInChildren<SpriteRenderer>();
        DOTween.ToAlpha(() => { return spriteRenderer.color; }, (p) => spriteRenderer.color = p, 0f, duration).SetEase(Ease.OutQuart);
        yield return new WaitForSeconds(duration);
    }

    private IEnumerator GoldItemDrop(GameItem item, Vector2 targetPosition, float duration)
    {
        Controller.Sound.PlayEffect("GainGold", false);

        yield return StartCoroutine(ItemDropToPosition(item.gameObject, targetPosition, duration, -0.2f));
        Controller.Player.GainGold(item.Data.Value);
        Controller.OnGoldChanged(Controller.Player.Gold);

        item.MarkAsRemove();
    }

    private IEnumerator BigGoldItemDrop(GameItem item, Vector2 targetPosition, float duration)
    {
        // The bonus count is truncated to an int. Each small gold piece pays 1 gold when it
        // arrives, so the total is Value plus the bonus.
        var count = item.Data.Value + (int)G.GameStartInfo.GetTreasureValue(TreasureType.BigGoldGainBonusCount);
        Controller.Sound.PlayEffect("GainGold", false);

        for (int i = 0; i < count; i++)
        {
            StartCoroutine(SpawnSmallGold(item.transform.localPosition, targetPosition, duration));
        }

        StartCoroutine(ItemDropToHide(item.gameObject, duration * 0.5f));
        yield return new WaitForSeconds(duration);

        item.MarkAsRemove();
    }

    private IEnumerator SpawnSmallGold(Vector3 startPosition, Vector3 targetPosition, float duration)
    {
        var go = _itemPool.Get("small_gold");
        go.SetActive(true);
        go.transform.localPosition = startPosition;

        // Each piece gets its own random duration of between half and all of the base duration, so
        // the pieces arrive spread out.
        yield return StartCoroutine(ItemDropToPosition(go, targetPosition, duration - Random.Range(0f, duration * 0.5f), -0.2f));

        go.SetActive(false);
        _itemPool.Remove(go);

        Controller.Player.GainGold(1);
        Controller.OnGoldChanged(Controller.Player.Gold);
    }

    private IEnumerator HeartItemDrop(GameItem item, Vector2 targetPosition, float duration)
    {
        Controller.Sound.PlayEffect("GainHp", false);

        Controller.Effect.SpawnEffect(
            "HealEffect",
            2f,
            SortingLayer.GameUiNear.GetName(),
            false,
            Controller.Player.GameCharacter.transform.localPosition.ToVector2() + CharacterExtension.GetTopPosition(Controller.Player.GameCharacter.Data));

        Controller.OnGainPlayerHp(item.Data.Value *
            CharacterExtension.GetHpGainBonus(G.GameStartInfo.Character, G.GameStartInfo.CharacterLevel) *
            (1f + G.GameStartInfo.GetTreasureValue(TreasureType.HpGainRatePlus) * 0.01f));

        yield return StartCoroutine(ItemDropToPosition(item.gameObject, targetPosition, duration, -0.2f));

        item.MarkAsRemove();
    }

    private void DashItemDrop(GameItem item, int count)
    {
        // 아이템 획득시 광고 받는중 인경우는 imperative merged 이기 때문에  
        // 따로 아이템 획득 처리 하지 않는다.
        // 아이템 획득 후 돌아오면 처리
        if (Controller.Player.IsStartAdvantage)
        {
            item.MarkAsRemove();
            return;
        }

        count += (int)G.GameStartInfo.GetTreasureValue(TreasureType.AutoJumpCountBonus);
        Controller.Sound.PlayEffect("GainItem", false);

        Controller.Player.SetDash(count);
        // The Dash condition lasts DashJumpDelay for each jump granted, after the bonus has been
        // added.
        Controller.Player.SetCondition(CharacterCondition.Type.Dash, G.GameSettings.DashJumpDelay * count);

        item.MarkAsRemove();
    }

    private void MagneticItemDrop(GameItem item, float duration)
    {
        Controller.Sound.PlayEffect("GainMagnet", false);
        Controller.Player.SetCondition(CharacterCondition.Type.Magnetic, duration);

        item.MarkAsRemove();
    }

    private IEnumerator RandomBoxItemDrop(GameItem item, Vector2 targetPosition, float duration)
    {
        Controller.Sound.PlayEffect("GainItem", false);

        var spriteRenderer = item.GetComponentInChildren<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            // Layer
            spriteRenderer.sortingOrder = (int)G.GamePlayData.RandomBox;
        }

        var attachModule = item.GetComponent<AttachBehaviour>();
        if (attachModule != null)
        {
            attachModule.enabled = false;
        }

        item.transform.DOScale(new Vector3(0.6f, 0.6f, 1f), duration);

        // The first box collected while the counter is zero adds its value at once and leaves
        // _items immediately, so FixedUpdate does not despawn it while it flies. It is never
        // marked for removal here, so it stays out of the pool. Later boxes add their value only
        // after the flight ends, then get marked for removal.
        if ((int)G.GamePlayData.RandomBox == 0)
        {
            // head
            G.GamePlayData.RandomBox += item.Data.Value;
            _items.Remove(item);

            yield return StartCoroutine(ItemDropToPosition(item.gameObject, targetPosition, duration, 0));
        }

        else
        {
            // tail
            yield return StartCoroutine(ItemDropToPosition(item.gameObject, targetPosition, duration, 0));

            G.GamePlayData.RandomBox += item.Data.Value;
            item.MarkAsRemove();
        }

        Controller.OnRandomBoxChanged((int)G.GamePlayData.RandomBox);
    }
}
