/*
 * Angle helpers for 90-degree rotation snapping. One wraps any angle into 0 to 360; the others
 * step an angle to the next multiple of 90 below or above it.
 */
using UnityEngine;

public static class Extended
{
    /// <summary>
    /// Adds or subtracts 360 until the value lies in [0, 360), so -450 becomes 270 and 725 becomes
    /// 5.
    /// </summary>
    public static float ConvertEulerTo360(float _incoming)
    {
        float rotReturn = _incoming;
        bool outOfBound = true;

        while (outOfBound)
        {
            if (rotReturn >= 360)
            {
                rotReturn -= 360;
            }
            if(rotReturn < 0)
            {
                rotReturn += 360;
            }
            if(rotReturn >= 0 && rotReturn < 360)
            {
                outOfBound = false;
            }
        }
        return rotReturn;
    }

    /// <summary>
    /// Expects input from 0 to 360. For example, 135 gives 90, while an exact multiple steps a
    /// quarter turn further, so 90 gives 0 and 0 gives 270.
    /// </summary>
    public static float FindClosestLeftRotationAngle(float _incoming)
    {
        float rotReturn = _incoming;
        for(float k = 0; k < 360; k += 90f)
        {
            float diff = _incoming - k;
            if (diff > 0 && diff < 90f)
            {
                rotReturn = k;
                break;
            }
        }
        if(_incoming == rotReturn)
        {
            rotReturn = Extended.ConvertEulerTo360(_incoming - 90f);
        }
        return rotReturn;
    }
    /// <summary>
    /// Treats 0 as 360, so angles above 270 go to 0. For example, 300 gives 0 and 135 gives 180,
    /// and exact multiples step up, so 90 gives 180.
    /// </summary>
    public static float FindClosestRightRotationAngle(float _incoming)
    {
        
        float rotReturn = _incoming;
        for (float k = 0; k < 360; k += 90f)
        {
            float now = k;
            if(k == 0)
            {
                now = 360f;
            }
            float diff = now - _incoming ;
            if (diff > 0 && diff < 90f)
            {
                rotReturn = k;
                break;
            }
        }
        if(rotReturn == _incoming)
        {
            rotReturn = Extended.ConvertEulerTo360(_incoming + 90f);
        }
        return rotReturn;
    }
}
