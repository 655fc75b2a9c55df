/*
 * Counts Inc calls and checks the count against configured targets; TargetCountPassed compares
 * only against the first target, so TargetCounts must not be empty.
 */
using System;
using System.Linq;
 

[Serializable] public class CountedEvent
{
    private int _count = 0;
    public int[] TargetCounts;

    public void Inc()  {  _count++;  }

    public bool TargetCountPassed { get { return TargetCounts.First() < _count; } }
    public bool CheckTrigger(int count)
    {
        return TargetCounts.Contains(count);
    }

    public bool IsTrigger {get { return TargetCounts.Contains(_count); }}
}
