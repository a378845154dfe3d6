/*
 * A pattern whose shape is an AnimationCurve, sampled after its first key
 */

using UnityEngine;

public class Pattern : PatternBase
{
    [Header("Shape")]
    public AnimationCurve Curve = new AnimationCurve();

    /// <summary>
    /// Samples from after the first key up to the last, relative to the first key's value. Keys at
    /// 0 and 2 with step 0.5 give 4 values at 0.5, 1, 1.5 and 2, each minus Curve(0) plus offset.
    /// The 0.001 keeps exact multiples from adding an extra sample.
    /// </summary>
    public override float[] RetrieveDatas(float step, float offset)
    {
        float start = Curve.keys[0].time;
        float length = Curve.keys[Curve.length - 1].time - start;
        float origin = Curve.Evaluate(start);
        float[] datas = new float[Mathf.CeilToInt(length / step - 0.001f)];

        for (int i = 0; i < datas.Length; i++)
        {
            datas[i] = Curve.Evaluate(start + (i + 1) * step) - origin + offset;
        }
        return datas;
    }
}
