/*
 * Shows a progress slider for each timed character condition that has a slider mapped to its type,
 * with the most recently added condition at the top of a vertical stack. Awake fills the
 * type-to-slider map, and AddCondition and EndCondition edit the ordered list and show or hide
 * sliders. Each frame, Update sets every slider's fill from its timer, eases the slider toward its
 * stack slot, and ends any condition whose fill reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 아이템 발동창
/// </summary>
public class ActiveItems : MonoBehaviour
{
    [SerializeField]
    public Slider MagneticProgress;

    private readonly List<CharacterCondition> _conditions = new List<CharacterCondition>();

    private readonly Dictionary<CharacterCondition.Type, Slider> _conditionSliderMap = new Dictionary<CharacterCondition.Type, Slider>();

    /// <summary>
    /// Vertical spacing between stack slots: slot i sits at y = -i * 110.
    /// </summary>
    private readonly float ElementSize = 110f;

    protected void Awake()
    {
        _conditionSliderMap.Add(CharacterCondition.Type.Magnetic, MagneticProgress);
    }

    public void AddCondition(CharacterCondition condition)
    {
        // IndexOf gives 0 when the condition is already on top, so nothing changes, and -1 when it
        // is new.
        int index = _conditions.IndexOf(condition);
        if (index == 0)
        {
            return;
        }

        // Conditions without a mapped slider never enter the list, so the map lookup in Update
        // always finds a slider.
        if( !_conditionSliderMap.ContainsKey(condition.Condition) )
        {
            return;
        }

        if( index > 0 )
        {
            _conditions.Swap(index, 0);
        }
        else
        {
            var go = _conditionSliderMap[condition.Condition].gameObject;

            // A new slider starts at y = 0, the top slot, before Update begins easing it.
            go.transform.SetLocalPositionY( 0f );
            go.SetActive(true);

            _conditions.Insert(0, condition);
        }
    }

    public void EndCondition( CharacterCondition condition )
    {
        if (!_conditionSliderMap.ContainsKey(condition.Condition))
        {
            return;
        }

        var go = _conditionSliderMap[condition.Condition].gameObject;

        _conditions.Remove(condition);
        go.SetActive(false);
    }

    protected void Update()
    {
        // Runs backwards because EndCondition may remove the current element during the loop.
        for (int i = _conditions.Count - 1; i >= 0; --i)
        {
            var condition = _conditions[i];
            var slider = _conditionSliderMap[condition.Condition];

            // Gives the fraction of the timer's full span that remains; for example, 3 of 10
            // seconds remaining gives 0.3.
            slider.value = condition.Timer.RemainingTime / (condition.Timer.TargetTime - condition.Timer.StartTime);

            // Moves 20% of the remaining distance toward the target slot each frame; for example,
            // at y = 0 with i = 2 the target is -220, so the next y is -44.
            float y = slider.transform.localPosition.y + 0.2f * ((i * -ElementSize) - slider.transform.localPosition.y);
            slider.transform.SetLocalPositionY(y);

            if (slider.value <= 0f)
            {
                EndCondition( condition );
            }
        }
    }
}
