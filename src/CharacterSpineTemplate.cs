/*
 * Owns the Spine skeleton that draws a character. Initialize loads the skeleton data for an id,
 * replaces the skeleton child, sets up its renderer and loops "breath" on track 0. Setting
 * CharacterId runs the same reload, and Awake runs it once when InitialCharacterId is above zero.
 * One Play overload switches the base animation, and the other overlays a one-shot on track 1
 * stretched to a given length.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Spine.Unity;
using Spine;

public class CharacterSpineTemplate : MonoBehaviour
{
    public int InitialCharacterId;
    int _characterId;

    public int CharacterId
    {
        get { return _characterId; }
        set { Initialize(value); }
    }

    [System.NonSerialized]
    public SkeletonAnimation SkeletonAnimation;

    MeshRenderer _renderer;

    protected void Awake()
    {
        if (InitialCharacterId > 0)
        {
            Initialize(InitialCharacterId);
        }
    }

    public void Initialize(int characterId)
    {
        _characterId = characterId;
        var skeletonDataAsset = AssetBundleManager.LoadCharacterSpine(characterId);
        if (SkeletonAnimation != null)
        {
            // Destroy takes effect at the end of the frame, so the old child still exists briefly
            // while the new one is added.
            Destroy(SkeletonAnimation.gameObject);
        }
        // Every call adds a new skeleton child after removing the previous one.
        GameObject go = SkeletonAnimation.NewSkeletonAnimationGameObject(skeletonDataAsset).gameObject;
        go.transform.parent = gameObject.transform;
        go.ReApplyShader();
        SkeletonAnimation = go.GetComponent<SkeletonAnimation>();
        _renderer = go.GetComponent<MeshRenderer>();
        _renderer.shadowCastingMode = ShadowCastingMode.Off;
        _renderer.lightProbeUsage = LightProbeUsage.Off;
        _renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
        _renderer.sortingLayerName = SortingLayer.Character.GetName();
        SkeletonAnimation.state.SetAnimation(0, "breath", true);
    }

    public void Play(string animationName, bool loop)
    {
        // Loop is set before AnimationName because the component reads loop when the name changes.
        SkeletonAnimation.loop = loop;
        SkeletonAnimation.AnimationName = animationName;
    }


    public void Play(string animationName, float time)
    {
        // Track 1 sits over the looping base on track 0; a one-shot still playing there is jumped
        // to its end first, so the new one replaces it.
        TrackEntry beforeTrack = SkeletonAnimation.state.GetCurrent(1);
        if(beforeTrack != null)
        {
            beforeTrack.TrackTime = beforeTrack.TrackEnd;
        }
        TrackEntry activeTrack = SkeletonAnimation.state.SetAnimation(1, animationName, false);
        // Scales playback so that one pass lasts time seconds: a 0.6 s clip with time 0.3 gets
        // timeScale 2, so time must be above zero.
        activeTrack.timeScale = activeTrack.AnimationEnd/time;
        activeTrack.TrackEnd = activeTrack.AnimationEnd;
    }
}
