/*
 * Runs one in-game character. Awake builds one condition and flag per CharacterCondition.Type and
 * one gauge per CharacterGaugeType, each indexed by enum value. Initialize then reads the table
 * data, enables gauges by character level, builds the Spine model, finds its moving root bone,
 * adds a shadow and finally sets IsInitialized. FixedUpdate waits for that flag before moving
 * BoneRoot with the root bone and placing the follow UI over the character. Popup number labels
 * come from two pools and go back when their fade ends. A coroutine makes the skeleton blink while
 * IsInvincible holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using DG.Tweening;
using Multiple = System.Collections.IEnumerator;

public class GameCharacter : MonoBehaviour
{
    public bool IsInitialized { get; private set; }

    //データ
    public Character Data;

    //見た目
    public SpriteRenderer WarningMark;//敵が近づいてきたことを報せる危険マーク
    public CharacterSpineTemplate Model;
    public Spine.Bone RootBone { get; private set; }
    public Transform BoneRoot;
    public TextMesh Count;
    public TextMesh ScreenDistanceLabelTemplate; //画面に表示する距離用ラベル(実体はテンプレート)
    public Camera GameCamera;
    public RectTransform CharacterFollowUi;
    public Slider CharacterGaugeSlider;

    /// <summary>
    /// Indexed by the enum's integer value, so each Type needs a distinct index counting up from 0;
    /// Awake fills every slot.
    /// </summary>
    CharacterCondition[] _conditions;
    public CharacterCondition.Type[] ConditionTypes { get; private set; }
    CharacterCondition.ActiveState[] _conditionActiveStates;

    /// <summary>
    /// One gauge per CharacterGaugeType, indexed the same way; each stays inactive until
    /// ActiveGauge enables it.
    /// </summary>
    CharacterGauge[] _characterGauges;
    public CharacterGaugeType[] CharacterGaugeTypes { get; private set; }

    List<TextMesh> _cachedLabelList = new List<TextMesh>();//インスタンス化した既存のラベルをここでキャッシュして管理する
    /// <summary>
    /// Pool for distance labels, refilled as their fades end and taken from the front by
    /// SpawnScreenDistanceLabel.
    /// </summary>
    List<TextMesh> _cachedScreenDistanceLabelList = new List<TextMesh>();

    public bool IsInvincible { get; private set; }
    public void SetInvincible(bool invincible)
    {
        IsInvincible = invincible;
    }

    protected void Awake()
    {
        // Awake must run before Initialize or any condition or gauge call, since those index these
        // arrays.
        ConditionTypes = Enum.GetValues(typeof(CharacterCondition.Type)) as CharacterCondition.Type[];
        _conditions = new CharacterCondition[ConditionTypes.Length];
        _conditionActiveStates = new CharacterCondition.ActiveState[ConditionTypes.Length];
        foreach (CharacterCondition.Type type in ConditionTypes)
        {
            _conditions[(int)type] = new CharacterCondition(type);
            _conditionActiveStates[(int)type] = new CharacterCondition.ActiveState(false);
        }
        CharacterGaugeTypes = Enum.GetValues(typeof(CharacterGaugeType)) as CharacterGaugeType[];
        _characterGauges = new CharacterGauge[CharacterGaugeTypes.Length];
        foreach (CharacterGaugeType type in CharacterGaugeTypes)
        {
            _characterGauges[(int)type] = new CharacterGauge();
        }
    }

    //初期化
    public void Initialize(int characterId)
    {
        //パースペクティブであれば傾ける
        if(G.GameSettings.IsPerspective)
        {
            // The warning mark gets the opposite X rotation to the character's -35, so the two
            // tilts offset each other.
            transform.SetLocalRotation(-35,0,0);
            WarningMark.transform.SetLocalRotation(35, 0, 0);
        }
        Data = Character.Table[characterId];
        // The shared slider starts hidden; any gauge the character level enables shows it again
        // through ActiveGauge.
        CharacterGaugeSlider.gameObject.SetActive(false);
        if(Data.GetGoldPartyGauge((int)G.GameStartInfo.CharacterLevel) > 0)
        {
            ActiveGauge(CharacterGaugeType.GoldParty, G.GameSettings.GoldPartyGaugeMax);
        }
        if(Data.GetAutoJumpGauge((int)G.GameStartInfo.CharacterLevel) > 0)
        {
            ActiveGauge(CharacterGaugeType.AutoJump, G.GameSettings.AutoJumpGaugeMax);
        }
        if(Data.GetMagnetGauge((int)G.GameStartInfo.CharacterLevel) > 0)
        {
            ActiveGauge(CharacterGaugeType.Magnet, G.GameSettings.MagnetGaugeMax);
        }

        //3Dモデルを追加する
        Model.Initialize(characterId);
        // Model.Initialize must come first, since this scale and the root bone lookup use the
        // skeleton it creates.
        Model.transform.localScale = Data.GetSpineScale();

        //足の位置を基準にする
        RootBone = Model.SkeletonAnimation.skeleton.GetMovingRootBone();

        //雑魚キャラ表示
        Count.GetComponent<MeshRenderer>().sortingLayerName = SortingLayer.GameUiNear.ToString();

        //画面に表示する距離表示
        ScreenDistanceLabelTemplate.GetComponent<MeshRenderer>().sortingLayerName = SortingLayer.GameUiNear.ToString();

        //影を作成
        SetCharacterShadow();

        // Set last, so FixedUpdate does nothing until the model, root bone and data all exist.
        IsInitialized = true;
    }

    protected void FixedUpdate()
    {
        if (!IsInitialized)
        {
            return;
        }

        //ジャンプ計算処理
        if (RootBone != null)
        {
            Vector2 center = Data.GetCenterPosition();
            Vector2 offset = Data.GetSpineRootBoneOffset();
            // BoneRoot follows the moving root bone, shifted by the data's center and root
            // offsets, so its children move with jumps.
            BoneRoot.SetLocalPositionXy(offset.x + center.x + RootBone.x, offset.y + center.y + RootBone.y);
        }

        //ゲージなどの位置を調整
        Vector2 popNumPos = Data.GetTopPosition();
        Vector3 screenPos = GameCamera.WorldToScreenPoint(transform.localPosition + popNumPos.ToVector3());
        // Screen points start at the bottom left; subtracting half the screen moves the origin to
        // the centre, so (960, 700) on a 1920×1080 screen becomes (0, 160).
        CharacterFollowUi.transform.localPosition = new Vector3(screenPos.x - Screen.width * 0.5f, screenPos.y - Screen.height * 0.5f, screenPos.z);
    }

    public void SetColor(Color color)
    {
        Model.SkeletonAnimation.skeleton.SetColor(color);
    }

    //警告表示
    public void SetWarning(bool visible)
    {
        Vector2 offset = new Vector2(0f, 0.77f);
        // Each call hands the mark to ObjectFollowBehaviour again. It passes Model.transform, an
        // offset of the top position relative to the root bone plus 0.77 up, and a callback that
        // reads the root bone's current position.
        ObjectFollowBehaviour.Initialize(WarningMark.gameObject, Model.transform, (Vector3)(Data.GetTopPosition() - RootBone.GetPosition()) + (Vector3)offset, () => (Vector3)RootBone.GetPosition());
        WarningMark.gameObject.SetActive(visible);
    }

    //取り巻き数(死亡したときに表示)
    public void SetCount(int count)
    {
        // Zero or negative counts show no label.
        if(count <= 0)
        {
            return;
        }
        SpawnCount(count);
    }

    void SpawnCount(int count)
    {
        TextMesh label;
        // The label's whole lifetime: it stays opaque for the first half and fades over the
        // second, so DashJumpDelay 0.4 gives 0.6 s with the fade starting at 0.3 s.
        float time = G.GameSettings.DashJumpDelay * 1.5f;
        //修行数カウントをUI上に作成する
        if(_cachedLabelList.Count > 0)
        {
            label = _cachedLabelList[0];
            _cachedLabelList.RemoveAt(0);
            label.gameObject.SetActive(true);
        }
        else
        {
            // With the pool empty, a clone of the Count template is made; clones enter the pool
            // only through the fade's OnComplete.
            label = GameObject.Instantiate(Count.gameObject).GetComponent<TextMesh>();
        }
        Vector2 offset = new Vector2(0f, 1f);
        label.transform.SetParent(Count.transform.parent);
        // The root bone terms cancel out, leaving the top position plus one unit up.
        label.transform.localPosition = (Vector3)(RootBone.GetPosition() + Data.GetTopPosition() - RootBone.GetPosition() + offset);
        label.transform.SetLocalRotationX(0);
        label.text = string.Format("{0}", count);
        label.transform.SetLocalScale(1.2f);
        label.transform.DOScale(new Vector3(1f,1f), G.GameSettings.ComoboTime * 0.3f).SetEase(DG.Tweening.Ease.OutQuart);
        // Reset to opaque because pooled labels come back with alpha faded to zero.
        label.color = new Color(1, 1, 1, 1);
        DG.Tweening.DOTween.ToAlpha(
            ()=>label.color,
            p=>label.color = p,
            0,
            time * 0.5f
        ).SetDelay(time * 0.5f).SetEase(DG.Tweening.Ease.InSine).SetUpdate(UpdateType.Fixed).OnComplete(()=>
        {
            // The label is pooled and hidden only once its fade ends, so it is handed out again
            // only after that.
            _cachedLabelList.Add(label);
            label.gameObject.SetActive(false);
        });
        label.gameObject.SetActive(true);
    }

    public void SpawnScreenDistanceLabel(int distance)
    {
        TextMesh label;
        if(_cachedScreenDistanceLabelList.Count > 0)
        {
            label = _cachedScreenDistanceLabelList[0];
            _cachedScreenDistanceLabelList.RemoveAt(0);
            label.color = Color.white;
            label.transform.SetAsLastSibling(); //最前面に表示する
        }
        else
        {
            label = GameObject.Instantiate(ScreenDistanceLabelTemplate.gameObject).GetComponent<TextMesh>();
        }
        // 1.7 times the dash jump delay; the label rises 0.8 units over this whole time, sits 1.5
        // units below the top position, and fades in the second half.
        float time = G.GameSettings.DashJumpDelay * 1.7f;

        Vector2 offset = new Vector2(0f, -1.5f);
        label.transform.SetParent(ScreenDistanceLabelTemplate.transform.parent);
        //ローカルの高さ + オフセット
        label.transform.localPosition = (Vector3)(RootBone.GetPosition() + Data.GetTopPosition() - RootBone.GetPosition() + offset);
        label.transform.SetLocalRotationX(-35);
        label.text = string.Format("{0}", distance);
        label.transform.SetLocalScale(1.2f);
        label.transform.DOPunchScale(new Vector3(0.2f, 0.2f), G.GameSettings.ComoboTime * 0.3f, 10, 1f);
        label.transform.DOLocalMoveY(0.8f, time).SetRelative(true);
        label.color = new Color(1, 1, 1, 1);
        DG.Tweening.DOTween.ToAlpha(
            ()=>label.color,
            p=>label.color = p,
            0,
            time * 0.5f
        ).SetDelay(time * 0.5f).SetEase(DG.Tweening.Ease.InSine).SetUpdate(UpdateType.Fixed).OnComplete(()=>
        {
            _cachedScreenDistanceLabelList.Add(label);
            label.gameObject.SetActive(false);
        });
        label.gameObject.SetActive(true);
    }

    //*********************************************************
    //プレイヤーが無敵になるどろん演出
    //*********************************************************
    public Multiple ProcessPlayInvincibleEffect(float duration)
    {
        // The flag is set now and cleared only after the wait, so the flag and the alpha restore
        // happen only if the coroutine runs to its end.
        IsInvincible = true;
        //アルファをループさせて点滅させる
        Spine.Skeleton skeleton = Model.SkeletonAnimation.skeleton;
        // Alpha moves to 0.6 and then 0.8 in 0.3 s steps on fixed updates, repeating until killed,
        // which makes the model blink.
        DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence()
            .Append(DG.Tweening.DOTween.To(() => skeleton.A, p => skeleton.A = p, 0.6f, 0.3f).SetEase(DG.Tweening.Ease.Linear).SetUpdate(UpdateType.Fixed))
            .Append(DG.Tweening.DOTween.To(() => skeleton.A, p => skeleton.A = p, 0.8f, 0.3f).SetEase(DG.Tweening.Ease.Linear).SetUpdate(UpdateType.Fixed))
            .SetUpdate(UpdateType.Fixed)
            .SetLoops(-1);

        yield return new WaitForFixedSeconds(duration);

        seq.Kill();
        // Killing the sequence leaves alpha wherever it stopped, so it is set back to fully
        // opaque.
        skeleton.A = 1f;
        IsInvincible = false;
    }

    void SetCharacterShadow()
    {
        // The shadow sits at the data's bottom position, and a scale factor of -0.8 gives it a
        // base width of 1 + (-0.8) = 0.2.
        ShadowBehaviour.Initialize(gameObject, transform, Model.SkeletonAnimation.GetComponent<Renderer>(), Data.GetBottomPosition(), -0.8f);
    }

    //デバエフ
    public void SetCondition(CharacterCondition.Type condition, float duration, float value = 1)
    {
        // Overwrites any running condition of this type with a new timer rather than extending it;
        // value defaults to 1.
        _conditions[(int)condition].Set(condition, duration, value);
    }

    public CharacterCondition GetCondition(CharacterCondition.Type condition)
    {
        return _conditions[(int)condition];
    }

    public void ClearCondition()
    {
        // Each timer is forced to complete, but the flags change only on the next
        // CheckActiveStateChange for each type.
        foreach (CharacterCondition condition in _conditions)
        {
            condition.Disable();
        }
    }

    public bool? CheckActiveStateChange(CharacterCondition.Type condition)
    {
        CharacterCondition.ActiveState activeState = _conditionActiveStates[(int)condition];
        CharacterCondition c = _conditions[(int)condition];
        // Reports each change once. The first check after SetCondition returns true, later checks
        // return null while the condition stays active, and the first check after its timer
        // completes returns false.
        if (activeState.Active != c.Active())
        {
            activeState.Active = !activeState.Active;
            return activeState.Active;
        }
        return null;
    }

    public void ActiveGauge(CharacterGaugeType type, int max)
    {
        CharacterGauge gauge = _characterGauges[(int)type];
        gauge.Active = true;
        gauge.Max = max;
        // All gauges share one slider, which shows whichever gauge was last passed to AddGauge or
        // UpdateGauge.
        CharacterGaugeSlider.gameObject.SetActive(true);
    }

    public void AddGauge(CharacterGaugeType type, int value = 1)
    {
        CharacterGauge gauge = _characterGauges[(int)type];
        if (!gauge.Active)
        {
            return;
        }
        // The slider shows the ratio from before this increase; the next AddGauge or UpdateGauge
        // shows the new one.
        CharacterGaugeSlider.value = (float)gauge.Value / gauge.Max;
        gauge.Increase(value);
    }

    public bool UpdateGauge(CharacterGaugeType type)
    {
        CharacterGauge gauge = _characterGauges[(int)type];
        if (!gauge.Active)
        {
            return false;
        }
        CharacterGaugeSlider.value = (float)gauge.Value / gauge.Max;
        // Rolls over once per call: with Max 10 and Value 10, the slider reads 1, Value drops to 0
        // and true is returned.
        return gauge.Update();
    }
}
