/*
 * Counts calls to Inc and fires OnCountReached on every RepeatEvery-th call. A RepeatEvery of 0
 * never fires.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class RepeatedEvent
{
    public UnityEvent OnCountReached = new UnityEvent();
    public int RepeatEvery = 1;
    
    private int _count;

    public void Inc()
    {
        _count++;
        if( CheckTrigger(_count))
        {
            OnCountReached.Invoke();
        }
    }

    public bool IsTrigger => CheckTrigger(_count);

    private bool CheckTrigger(int count)
    {
        if (RepeatEvery == 0)
        {
            return false;
        }
        
        // With RepeatEvery 3, counts 3, 6 and 9 trigger.
        return count % RepeatEvery == 0;
    }
}
