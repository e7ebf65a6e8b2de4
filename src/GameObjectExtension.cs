/*
 * Provides the components and extension helpers that the character code builds on. ShadowBehaviour
 * keeps a sprite shadow under its target, shrinks it as the target rises above where AddShadow
 * ran, and fades it out on Remove, reusing the same sprite later. WallFollowBehaviour copies a
 * target's position plus an offset on each fixed step and switches its own object off once it
 * reaches a height limit. GameObjectExtension adds helpers for components, child objects, shaders,
 * sorting layers and vector conversion.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Spine.Unity;
using Spine;
using UnityEngine.Rendering;
using DG.Tweening;

public class ShadowBehaviour : MonoBehaviour
{
    public static void Initialize(GameObject go, Transform targetPosition, Renderer renderer, Vector2 positionOffset, float scaleFactor)
    {
        // Reuses a ShadowBehaviour already on the object, so calling again overwrites its settings
        // and runs AddShadow again.
        ShadowBehaviour shadowBehaviour = go.GetOrAddComponent<ShadowBehaviour>();
        shadowBehaviour.TargetPosition = targetPosition;
        shadowBehaviour.TargetRenderer = renderer;
        shadowBehaviour.PositionOffset = positionOffset;
        shadowBehaviour.ScaleFactor = scaleFactor;
        shadowBehaviour.AddShadow();
    }

    public Transform TargetPosition;
    public Renderer TargetRenderer;
    public Vector2 PositionOffset;
    public float ScaleFactor;

    SpriteRenderer _shadowRenderer;
    /// <summary>
    /// The sprite this component created, kept after Remove so that AddShadow and OnEnable reuse it
    /// instead of adding another child; _shadowRenderer is the one currently shown and scaled.
    /// </summary>
    SpriteRenderer _activateShadowRenderer;

    readonly float HideDuration = 0.3f;
    float _startY;
    DG.Tweening.Tween _hideTween;

    protected void OnEnable()
    {
        // Skipped when no target renderer was set; otherwise a fade started by Remove is stopped
        // and the shadow is shown again at full alpha.
        if (TargetRenderer != null)
        {
            if (_hideTween != null)
            {
                _hideTween.Kill();
            }
            if (_shadowRenderer == null)
            {
                AddShadow();
            }
            if (_shadowRenderer != null)
            {
                _shadowRenderer.color = Color.white;
            }
        }
    }

    public void AddShadow()
    {
        // The target's height at this moment becomes the baseline that FixedUpdate measures rising
        // against.
        _startY = TargetPosition.localPosition.y;
        GameObject shadowGo;
        if (_activateShadowRenderer != null)
        {
            if (_hideTween != null)
            {
                _hideTween.Kill();
            }
            _activateShadowRenderer.color = Color.white;
            _shadowRenderer = _activateShadowRenderer;
            shadowGo = _activateShadowRenderer.gameObject;
        }
        else
        {
            shadowGo = gameObject.AddChild();
            shadowGo.name = "Shadow";
            SpriteRenderer sr = shadowGo.AddComponent<SpriteRenderer>();
            sr.sprite = AssetBundleManager.LoadGameResource<Sprite>("common_shadow_item");
            sr.sortingLayerID = TargetRenderer.sortingLayerID;
            // One sorting order below the target, so the shadow draws under it in the same layer.
            sr.sortingOrder = TargetRenderer.sortingOrder - 1;
            _shadowRenderer = sr;
            _activateShadowRenderer = sr;
        }
        shadowGo.transform.localScale = new Vector3(1 + ScaleFactor, 1, 1);
        shadowGo.transform.localPosition = PositionOffset;
    }

    public void Remove()
    {
        if (_shadowRenderer == null)
        {
            return;
        }
        SpriteRenderer shadowRenderer = _shadowRenderer;
        // Fades alpha to zero over 0.3 s on fixed updates; only when the fade ends is
        // _shadowRenderer cleared, which stops the scaling in FixedUpdate.
        _hideTween = DG.Tweening.DOTween.ToAlpha(
            () => shadowRenderer.color,
            p => shadowRenderer.color = p,
            0,
            HideDuration
        ).SetUpdate(UpdateType.Fixed).OnComplete(() =>
        {
            _shadowRenderer = null;
        });
    }

    protected void FixedUpdate()
    {
        if (_shadowRenderer == null)
        {
            return;
        }
        float diffY = TargetPosition.localPosition.y - _startY;
        // Shrinks with height: 0.5 units above the baseline gives factor 0.5, so with ScaleFactor
        // -0.8 both axes become 0.1; at 1 unit the factor is zero, and beyond that it turns
        // negative.
        float factor = 1 - diffY;
        _shadowRenderer.gameObject.transform.localScale = new Vector3((1 + ScaleFactor) * factor, (1 + ScaleFactor) * factor, 1);
    }
}

public class WallFollowBehaviour : MonoBehaviour
{
    public static void Initialize(GameObject go, Transform targetTf, Vector3 positionOffset, float limitY)
    {
        WallFollowBehaviour wallFollow = go.GetOrAddComponent<WallFollowBehaviour>();
        wallFollow.TargetTf = targetTf;
        wallFollow.PositionOffset = positionOffset;
        wallFollow.LimitY = limitY;
        // Runs one step at once, so the object is placed or switched off before the first fixed
        // update.
        wallFollow.FixedUpdate();
    }

    public Transform TargetTf;
    public Vector3 PositionOffset;
    public float LimitY;

    protected void FixedUpdate()
    {
        if (TargetTf != null)
        {
            transform.position = TargetTf.position + PositionOffset;
        }
        // Checked even without a target; an inactive object gets no more FixedUpdate calls, so it
        // stays off until something reactivates it.
        if (transform.position.y >= LimitY)
        {
            gameObject.SetActive(false);
        }
    }
}

/// <summary>
/// Helpers on game objects and vectors that the scripts use.
/// </summary>
public static class GameObjectExtension
{
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        var component = go.GetComponent<T>();
        // Uses Unity's overloaded null check, so a destroyed component also counts as missing.
        return component != null ? component : go.AddComponent<T>();
    }

    /// <summary>
    /// A new empty child at the parent's origin, on the parent's layer.
    /// </summary>
    public static GameObject AddChild(this GameObject parent)
    {
        var go = new GameObject();
        go.layer = parent.layer;
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// A copy of the prefab as a child at the parent's origin, on the parent's layer.
    /// </summary>
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab, parent.transform, false);
        // Copies the prefab's name, dropping the "(Clone)" suffix that Instantiate adds, and then
        // resets the local transform.
        go.name = prefab.name;
        go.layer = parent.layer;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// Looks each material's shader up again by name, as assets from bundles need.
    /// </summary>
    public static void ReApplyShader(this GameObject go)
    {
        foreach (var renderer in go.GetComponentsInChildren<Renderer>(true))
        {
            foreach (var material in renderer.sharedMaterials)
            {
                // Empty material slots and materials without a shader are skipped; because these
                // are shared materials, every renderer using one sees the change.
                if (material != null && material.shader != null)
                    material.shader = Shader.Find(material.shader.name);
            }
        }
    }

    public static void SetSpriteLayer(this GameObject go, string sortingLayerName, int sortingOrder)
    {
        // Includes inactive children, all set to the same layer and order.
        foreach (var renderer in go.GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingLayerName = sortingLayerName;
            renderer.sortingOrder = sortingOrder;
        }
    }

    public static Vector3 ToVector3(this Vector2 v)
    {
        return new Vector3(v.x, v.y, 0f);
    }

    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
}
