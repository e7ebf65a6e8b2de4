/*
 * Inspector data of named day phases. Each phase's four time points define a rise, a plateau and a
 * fall of weight, and DayPostProcessing overwrites Value on every fixed step.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DayPostProcessingPhase
{
    public string Name;
    public float IncreaseStart;
    public float IncreaseEnd;
    public float DecreaseStart;
    public float DecreaseEnd;
    public float Value;
}

public class DayPostProcessingData : MonoBehaviour
{
    public List<DayPostProcessingPhase> DayPhaseList;
}
