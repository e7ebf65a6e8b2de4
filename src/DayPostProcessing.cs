/*
 * Camera image effect that moves a time-of-day value Mix through [0, DaySecond) and tints the
 * rendered image with evening and night colors. Each fixed step turns Mix into a 0–1 weight per
 * phase from the ramp points in DayPostProcessingData. It then folds dawn into evening and writes
 * the weights as shader floats named after the phases. OnRenderImage blits through the material
 * that Init builds in Awake, and GetDayValue reads the same weights by DayType.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent, RequireComponent(typeof(Camera)), ExecuteInEditMode]
public class DayPostProcessing : MonoBehaviour
{
    /// <summary>
    /// A mutable holder, so DayPhaseValueMap and DayPhaseValues share one instance per phase, and
    /// each update is visible to GetDayValue.
    /// </summary>
    public class DayPhaseValue
    {
        public float Value;
    }

    public enum BlendType
    {
        Multiply,
        ColorBurn,
    }

    public BlendType Blend;

    public float Mix;

    public float DaySecond;
    public DayPostProcessingData DayPhaseData;

    [Range (0, 10)]
    public float Increase;
    public Color EveningColor = new Color (0.953f, 0.204f, 0.016f, 0.5f);
    public Color NightColor = new Color (0.243f, 0.204f, 0.561f, 0.5f);

    private Material _material;

    public Dictionary<string, DayPhaseValue> DayPhaseValueMap;
    public DayPhaseValue[] DayPhaseValues;

    private void Awake ()
    {
        Init ();
    }

    private void FixedUpdate ()
    {
        Mix += Increase * Time.fixedDeltaTime;
        // Wraps the clock. With DaySecond 100, a Mix of 100.5 becomes 0.5.
        Mix = Mathf.Repeat (Mix, DaySecond);

        // Every weight is cleared first, so phases outside all of their ranges read 0 this step.
        foreach(var item in DayPhaseValueMap) {
            item.Value.Value = 0;
        }

        foreach(var item in DayPhaseData.DayPhaseList) {
            // Linear ramp up. With IncreaseStart 10, IncreaseEnd 20 and Mix 15, the weight is 0.5.
            // The weight holds at 1 between IncreaseEnd and DecreaseStart and ramps down the same
            // way after that.
            if(Mix > item.IncreaseStart && Mix <= item.IncreaseEnd) {
                item.Value = (Mix - item.IncreaseStart) / (item.IncreaseEnd - item.IncreaseStart);
            }
            else if(Mix > item.IncreaseEnd && Mix <= item.DecreaseStart) {
                item.Value = 1;
            }
            else if(Mix > item.DecreaseStart && Mix <= item.DecreaseEnd) {
                item.Value = 1 - (Mix - item.DecreaseStart) / (item.DecreaseEnd - item.DecreaseStart);
            }
            else {
                item.Value = 0;
                continue;
            }
            // Entries that share a Name write to the same map entry, so a later entry in the list
            // overwrites an earlier one.
            DayPhaseValueMap [item.Name].Value = Mathf.Clamp01 (item.Value);
        }

        // Dawn is added to evening and the sum is halved. An evening of 0 with a dawn of 1 gives
        // 0.5, and an evening of 1 alone also drops to 0.5.
        DayPhaseValueMap ["_Evening"].Value += Mathf.Clamp01 (DayPhaseValueMap ["_Dawn"].Value);

        DayPhaseValueMap ["_Evening"].Value *= 0.5f;

        foreach(var item in DayPhaseValueMap) {
            // Dawn is not sent to the shader. Its weight is only read through GetDayValue.
            if(item.Key == "_Dawn") {
                continue;
            }
            _material.SetFloat (item.Key, item.Value.Value);
        }
    }

    private void Init ()
    {
        // The shader name comes from the enum name, for example "Sprites/Multiply". Blend and both
        // colors are read only here, so changing them after Awake has no effect.
        _material = new Material (Shader.Find (string.Format ("Sprites/{0}", Blend)));

        _material.SetColor ("_EveningColor", EveningColor);
        _material.SetColor ("_NightColor", NightColor);

        DayPhaseValueMap = new Dictionary<string, DayPhaseValue> ();

        foreach(var item in DayPhaseData.DayPhaseList) {
            if(!DayPhaseValueMap.ContainsKey (item.Name)) {
                DayPhaseValueMap.Add (item.Name, new DayPhaseValue ());
            }
        }

        // The phase list must contain _Day, _Evening, _Night and _Dawn, otherwise these lookups
        // throw KeyNotFoundException.
        DayPhaseValues = new DayPhaseValue[System.Enum.GetValues (typeof(DayType)).Length];

        DayPhaseValues [(int)DayType.DAY] = DayPhaseValueMap ["_Day"];
        DayPhaseValues [(int)DayType.EVENING] = DayPhaseValueMap ["_Evening"];
        DayPhaseValues [(int)DayType.NIGHT] = DayPhaseValueMap ["_Night"];
        DayPhaseValues [(int)DayType.DAWN] = DayPhaseValueMap ["_Dawn"];
    }

    [ImageEffectTransformsToLDR]
    private void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit (source, destination, _material);
    }

    public float GetDayValue (DayType type)
    {
        return DayPhaseValues [(int)type].Value;
    }
}
