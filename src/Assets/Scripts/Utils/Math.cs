/*
 * Linear range remapping helpers; neither clamps, so inputs outside the source range land outside
 * the target range.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class Math
    {
        public static float Map01(float value, float min, float max)
        {
            // E.g. value 15 with min 0 and max 10 gives 1.5; equal min and max divide by zero.
            return (value - min) * 1 / (max - min);
        }
        
        public static float Map(float value, float leftMin, float leftMax, float rightMin, float rightMax) 
        {
            // E.g. 5 mapped from 0..10 into 100..200 gives 150.
            return rightMin + (value - leftMin) * (rightMax - rightMin) / (leftMax - leftMin);
        }
    }
}
