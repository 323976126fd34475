/*
 * Linearly maps a value between ranges, e.g. 5 in 0–10 becomes 150 in 100–200; values outside the
 * source range extrapolate.
 */
using UnityEngine;
using DallaVo;
public static class MathTools
{
    public static float Remap (this float from, float fromMin, float fromMax, float toMin, float toMax)
    {
        var fromAbs  = from - fromMin;
        var fromMaxAbs = fromMax - fromMin;      
       
        // Equal fromMin and fromMax divide by zero here, giving infinity or NaN rather than an
        // exception.
        var normal = fromAbs / fromMaxAbs;
 
        var toMaxAbs = toMax - toMin;
        var toAbs = toMaxAbs * normal + toMin;
        return toAbs;
    }
}
