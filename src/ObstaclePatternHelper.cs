/*
 * Chooses obstacle patterns from a map's pattern group, using rates that change with distance
 * travelled. Initialize indexes every pattern by id and groups those with ids above 10000 by
 * priority, sorting the priorities from highest to lowest. GetRate moves a pattern's rate from
 * StartRate toward EndRate in steps of DistanceInterval. GetNextObstaclePattern(int) draws one
 * number from 0 to 100, tests it against each priority group in order, and makes a weighted pick
 * inside the group it lands in. The other methods filter id lists to patterns with a positive rate
 * or pick a sub-obstacle id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// 장애물 패턴 헬퍼
/// </summary>
public class ObstaclePatternHelper
{
    /// <summary>
    /// 관리 그룹
    /// </summary>
    private MapObstaclePatternGroup _patternGroup;

    /// <summary>
    /// 패턴 테이블 (Id, 패턴)
    /// </summary>
    private Dictionary<int, ObstaclePattern> _patternTable;

    /// <summary>
    /// 우선순위 패턴 테이블 (우선순위, 패턴그룹)
    /// *** PriorityList는 PriorityPatternListTable의 Key의 리스트이며 내림차순 정렬되어 있다.
    /// </summary>
    private Dictionary<int, List<ObstaclePattern>> _priorityPatternsTable;

    /// <summary>
    /// 우선순위 목록 (내림차순 정렬)
    /// </summary>
    private List<int> _priorityList;

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="patternGroup"></param>
    public void Initialize(MapObstaclePatternGroup patternGroup)
    {
        _patternGroup = patternGroup;
        _patternTable = new Dictionary<int, ObstaclePattern>();
        _priorityPatternsTable = new Dictionary<int, List<ObstaclePattern>>();
        _priorityList = new List<int>();

        foreach (var pattern in patternGroup.Patterns)
        {
            // Ids must be unique within the group; a duplicate makes Add throw.
            _patternTable.Add(pattern.ObstacleId, pattern);

            // Only ids above 10000 take part in priority selection; smaller ids, such as id 0 read
            // by GetSameColumnRate, are reached only by id.
            if (pattern.ObstacleId > 10000)
            {
                if( _priorityPatternsTable.TryGetValue(pattern.Priority, out var list) )
                {
                    list.Add(pattern);
                }
                else
                {
                    _priorityPatternsTable.Add(pattern.Priority, new List<ObstaclePattern> { pattern });
                    _priorityList.Add(pattern.Priority);
                }
            }
        }

        // Sorts in descending order so higher priorities are tested first; for example, 1, 5, 3
        // becomes 5, 3, 1.
        _priorityList.Sort( (x, y) => y.CompareTo(x) );

        BuildPattern();
    }

    /// <summary>
    /// 패턴 구성
    /// </summary>
    private void BuildPattern()
    {
    }

    /// <summary>
    /// 같은 발판 생성확률
    /// </summary>
    /// <param name="distance"></param>
    /// <returns></returns>
    public float GetSameColumnRate(int distance)
    {
        // Pattern id 0 supplies this rate; a group without id 0 gives 0.
        if (_patternTable.TryGetValue(0, out var pattern))
        {
            return GetRate(distance, _patternTable[0]);
        }

        return 0f;
    }

    public ObstaclePattern GetNextObstaclePattern(int[] obstacleIds)
    {
        // Picks one id uniformly; the integer form of Range excludes its upper bound, so the index
        // stays within the array.
        return _patternTable[obstacleIds[UnityEngine.Random.Range(0, obstacleIds.Length)]];
    }

    public int[] GetSafeObstacleIds(int distance)
    {
        // Keeps only the safe ids whose rate at this distance is positive; when none qualify, the
        // error is logged and the empty array is still returned.
        var ret = _patternGroup.SafeObstacleIds.Where(p => GetRate(distance, _patternTable[p]) > 0f).ToArray();
        if (ret.Length == 0)
            UnityEngine.Debug.LogError( "해당되는 안전발판이 없습니다." );
        return ret;
    }

    public int[] GetIncludeNextObstacleIds(int distance, ObstaclePattern pattern)
    {
        // Keeps only the follow-up ids with a positive rate at this distance, with the same
        // logging on an empty result.
        var ret = pattern.IncludeNextObstacleIds.Where(p => GetRate(distance, _patternTable[p]) > 0f).ToArray();

        if (ret.Length == 0)
            UnityEngine.Debug.LogError("해당되는 발판이 없습니다.");
        return ret;
    }

    /// <summary>
    /// 다음 발판타입을 반환한다.
    /// </summary>
    /// <returns></returns>
    public ObstaclePattern GetNextObstaclePattern(int distance)
    {
        // One draw serves every priority level. Each level is entered only if its own summed rate
        // exceeds the draw, not a running total; for example, with a draw of 40, a level at 30 is
        // skipped and a later level at 50 is chosen.
        var rand = UnityEngine.Random.Range( 0f, 100f );

        foreach( var priority in _priorityList )
        {
            var patterns = _priorityPatternsTable[priority];
            var rate = GetSamePriorityRate(distance, patterns);

            if( rand < rate )
            {
                return GetSamePriorityPattern(distance, patterns);
            }
        }

        // Fallback when no level's rate exceeds the draw: a uniform pick from the last entry the
        // dictionary enumerates.
        var lastPatterns = _priorityPatternsTable.Last().Value;
        return lastPatterns[UnityEngine.Random.Range(0, lastPatterns.Count)];
    }

    /// <summary>
    /// 패턴 요구확률 계산
    /// </summary>
    /// <param name="distance"></param>
    /// <param name="pattern"></param>
    /// <returns></returns>
    private float GetRate(int distance, ObstaclePattern pattern)
    {
        // Counts distance intervals travelled. For example, with interval 100, distance 700,
        // StartRateCount 2, StartRate 10, RateIntervalCount 1, RateInterval 5 and EndRate 30:
        // count 7 becomes 5 after the subtraction, the rate is 10 + 5 * 5 = 35, and the cap
        // returns 30.
        var count = distance / _patternGroup.DistanceInterval;
        // Up to and including StartRateCount intervals, the rate stays at StartRate.
        if (count <= pattern.StartRateCount)
        {
            return pattern.StartRate;
        }

        count -= pattern.StartRateCount;

        var rate = pattern.StartRate;
        // A RateIntervalCount of zero or less skips the division and keeps the rate at StartRate.
        if (pattern.RateIntervalCount > 0)
        {
            rate += ((float)count / pattern.RateIntervalCount) * pattern.RateInterval;
        }

        // When StartRate is below EndRate, EndRate acts as an upper cap; otherwise it acts as a
        // lower floor.
        if (pattern.StartRate < pattern.EndRate)
        {
            if (rate >= pattern.EndRate)
            {
                return pattern.EndRate;
            }
        }
        else
        {
            if (rate <= pattern.EndRate)
            {
                return pattern.EndRate;
            }
        }

        return rate;
    }

    /// <summary>
    /// 같은 우선순위 발판들의 총 패턴요구확률 계산
    /// </summary>
    /// <param name="distance"></param>
    /// <param name="patterns"></param>
    /// <returns></returns>
    private float GetSamePriorityRate(int distance, List<ObstaclePattern> patterns)
    {
        var rate = patterns.Select( (p) => GetRate(distance, p) ).ToArray();

        if( rate.Length == 1 )
        {
            return rate[0];
        }

        // The group's chance out of 100 is the sum of its members' current rates.
        return rate.Sum();
    }

    /// <summary>
    /// 같은 우선순위 발판들 패턴 결정
    /// </summary>
    /// <param name="distance"></param>
    /// <param name="patterns"></param>
    /// <returns></returns>
    private ObstaclePattern GetSamePriorityPattern(int distance, List<ObstaclePattern> patterns)
    {
        // Weighted pick within one priority level. It returns null when the rates sum to zero or
        // less, and GetNextObstaclePattern hands that null back to its caller.
        var rates = patterns.Select((p) => GetRate(distance, p)).ToArray();
        
        if (rates.Length == 1)
        {
            // A lone pattern is returned even if its rate is zero.
            return patterns[0];
        }
    
        var totalPriorityRate = rates.Sum();
        
        if( totalPriorityRate <= 0f )
        {
            return null;
        }
    
        var similarRate = UnityEngine.Random.Range(0f, totalPriorityRate);
        for (int i = 0; i < rates.Length; ++i)
        {
            // Each subtraction leaves the lower edge of pattern i's slice. For example, with rates
            // 20 and 30 (total 50), a draw of 35 is at least 30 and picks the first pattern, while
            // a draw of 10 falls through to 0 and picks the second.
            totalPriorityRate -= rates[i];
    
            if (similarRate >= totalPriorityRate)
            {
                return patterns[i];
            }
        }

        // If the loop finds no pattern, the priority and every rate are logged and null is
        // returned.
        string msg = string.Empty;
        msg += "Priority: " + patterns.First().Priority + ", ";
        msg += "[";
        foreach( var rate in rates )
        {
            msg += rate + ", ";
        }
        msg += "]";

        UnityEngine.Debug.LogError("GetSamePriorityRate: invalid rates\n" + msg);

        return null;
    }

    public int GetSubObstcleId(ObstaclePattern pattern, int distance)
    {
        // Returns 0, meaning no sub-obstacle, here and on every other path that makes no pick.
        if (pattern.SubPatterns == null)
        {
            return 0;
        }

        // Only sub-patterns with a positive Rate count, and their summed Rate, out of 100, is the
        // chance that any sub-obstacle appears; for example, rates 10 and 15 give about a 25%
        // chance.
        var subPatterns = pattern.SubPatterns.Where(p => p.Rate > 0f).ToArray();
        var totalRate = subPatterns.Sum(p => p.Rate);

        if (totalRate < UnityEngine.Random.Range(0f, 100f))
        {
            return 0;
        }

        // Which sub-obstacle is chosen depends on each one's distance-based GetRate rather than
        // its Rate field, using the same slice walk as GetSamePriorityPattern.
        var rates = subPatterns.Select(sp => GetRate(distance, _patternTable[sp.ObstacleId])).ToArray();

        var totalPriorityRate = rates.Sum();

        // All weights effectively zero means no sub-obstacle.
        if (totalPriorityRate <= float.Epsilon)
        {
            return 0;
        }

        var similarRate = UnityEngine.Random.Range(0f, totalPriorityRate);

        for (int i = 0; i < rates.Length; ++i)
        {
            totalPriorityRate -= rates[i];

            if (similarRate >= totalPriorityRate)
            {
                return subPatterns[i].ObstacleId;
            }
        }

        return 0;
    }
}
