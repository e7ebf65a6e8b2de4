/*
 * Spawns icon objects under this transform and tweens each one along a path built from the
 * serialized dot points. A new icon starts every createEndTime / createCount seconds.
 * StartAnimation stores the count and timings in fields, then starts one of two coroutines. The
 * straight variant sends every icon along the same world-space path. The other keeps the first and
 * last dots and replaces each pair of middle dots with a random point between them. GetItem reuses
 * an existing child by index or builds a new Image icon, and each icon is destroyed iconMoveTime
 * seconds after it starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AddResAnimationObject : MonoBehaviour
{
    [SerializeField] private DotPathArray dotPath;

    // Normal
    [SerializeField] private Sprite itemIcon;


    private int createCount; // 생성할 갯수
    private float iconMoveTime; // 아이콘 하나당 이동 시간 (초)
    private float createEndTime; // 아이콘 생성 후 완료까지 총 걸리는 시간 (초)

    /// <summary>
    /// Snaps its transform to the first point, then tweens through all points on a Catmull-Rom
    /// curve over the given time.
    /// </summary>
    class __Temp__IconMove : MonoBehaviour
    {
        public void StartMove(Vector3[] dots, float time)
        {
            transform.position = dots.First();
            transform.DOPath(dots, time, PathType.CatmullRom, PathMode.Full3D)
                .SetEase(Ease.OutSine);
        }
    }

    #region ##### Getter/Setter #####

    public DotPathArray DotPath
    {
        get { return this.dotPath; }
    }

    #endregion ##### Getter/Setter #####


    #region ##### Funcs #####

    /// <summary>
    /// The running coroutines read these fields on each loop pass, so calling this again
    /// mid-animation also changes the count and move time of an animation already running.
    /// </summary>
    public void StartAnimation(int moveIconCount, float __iconMoveTime, float __createEndTime,
        bool moveStraight = false)
    {
        createCount = moveIconCount;
        iconMoveTime = __iconMoveTime;
        createEndTime = __createEndTime;

        if (moveStraight)
        {
            StartCoroutine(StartMoveAni_Straight());
        }
        else
        {
            StartCoroutine(StartMoveAni_RandomPosInDoublePointBetweenStartEnd());
        }
    }

    public void SetDotPath(int idx, Vector2 _pos)
    {
        this.dotPath.dots[idx].pos = _pos;
    }

    private IEnumerator StartMoveAni_Straight()
    {
        // Dot positions are local to this transform and are converted to world space, and a path
        // needs at least two points.
        var posArray = dotPath.dots.Select(x => transform.TransformPoint(x.pos)).ToArray();
        if (posArray.Length <= 1)
        {
            Debug.LogError("No Path!!");
            yield break;
        }

        // For example, createEndTime 1 and createCount 5 give 0.2 seconds between spawns, and with
        // a count of zero the loop body never runs.
        WaitForSeconds waitForFewSec = new WaitForSeconds(createEndTime / createCount);
        for (int i = 0; i < createCount; i++)
        {
            var iconMove = GetItem(i).GetComponent<__Temp__IconMove>();
            iconMove.StartMove(posArray, iconMoveTime);

            Destroy(iconMove.gameObject, iconMoveTime);

            yield return waitForFewSec;
        }
    }

    private IEnumerator StartMoveAni_RandomPosInDoublePointBetweenStartEnd()
    {
        var posList = dotPath.dots.Select(x => transform.TransformPoint(x.pos)).ToList();
        if (posList.Count <= 1)
        {
            Debug.LogError("No Path!!");
            yield break;
        }

        var firstPos = posList[0];
        var lastPos = posList[posList.Count - 1];
        // For dots A, B, C, D, E this leaves B, C, D, so the path becomes A, a random point
        // between B and C, then D and E.
        posList.RemoveAt(0);
        posList.RemoveAt(posList.Count - 1);

        List<Vector3> pathList = new List<Vector3>();
        WaitForSeconds waitForFewSec = new WaitForSeconds(createEndTime / createCount);
        for (int i = 0; i < createCount; i++)
        {
            pathList.Clear();

            // First Pos
            pathList.Add(firstPos);

            // Middle Pos
            if (posList.Count > 0)
            {
                for (int a = 0; a < posList.Count; a += 2)
                {
                    if (a + 1 >= posList.Count)
                    {
                        pathList.Add(posList[a]);
                        break;
                    }

                    pathList.Add(Vector3.Lerp(posList[a], posList[a + 1], Random.Range(0f, 1f)));
                }
            }

            // Last Pos
            pathList.Add(lastPos);

            var iconMove = GetItem(i).GetComponent<__Temp__IconMove>();
            // Each icon's tween time is randomly shifted by up to 0.25 seconds either way.
            iconMove.StartMove(pathList.ToArray(), iconMoveTime + Random.Range(-0.25f, 0.25f));

            Destroy(iconMove.gameObject, iconMoveTime);

            yield return waitForFewSec;
        }
    }

    /// <summary>
    /// Child i is reused when it exists, and otherwise a new icon is created.
    /// </summary>
    private GameObject GetItem(int index)
    {
        if (transform.childCount > index)
        {
            return transform.GetChild(index).gameObject;
        }

        var obj = new GameObject("iconItem (" + index + ")");

        obj.AddComponent<Image>().sprite = itemIcon;
        obj.GetComponent<Image>().SetNativeSize();

        obj.AddComponent<__Temp__IconMove>();

        // Parenting keeps the world position, and moving it to last sibling draws it above earlier
        // icons.
        obj.transform.SetParent(transform, true);
        obj.transform.SetAsLastSibling();
        return obj;
    }

    #endregion ##### Funcs #####
}
