/*
 * A part of the curve: a filler or a named pattern
 */

using UnityEngine;

public abstract class PatternBase : ScriptableObject
{
    [Header("Pattern")]
    public bool IsFiller;
    public string PatternName;

    public abstract float[] RetrieveDatas(float step, float offset);
}
