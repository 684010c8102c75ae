/*
 * Bundles an opaque object with delegates that read its current amount and its lower and upper
 * limits; the amount delegate returns 0 until replaced.
 */
using System;
using UnityEngine;

public class AdjustUnit
{
    public object unitObject;
    public Func<object, int> getCurrentAmount = delegate(object obj) { return 0; };
    public Func<object, int> getLowerLimit;
    public Func<object, int> getUpperLimit;
    public int rate = 1;

    public AdjustUnit()
    {
    }
}
