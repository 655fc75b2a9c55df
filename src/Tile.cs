/*
 * Represents one grid cell: its position, the floor slot on it if there is one, and the objects
 * standing on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Tile
{
    public List<GameObject> Values;
    public FloorSlot FloorSlot;
    public Vector3 Pos;
    private static readonly Quaternion CircleCapRotation = Quaternion.AngleAxis(90, Vector3.right);

    public Tile(Vector3 pos)
    {
        Pos = pos;
        Values = new List<GameObject>();
    }

    public void Draw()
    {
        switch (State)
        {
            case StateEnum.None:
                return;
            default:
                break;
        }
    }

    public StateEnum State
    {
        get
        {
            // None without a floor slot, Free with a slot but no objects, and Occupied with a slot
            // and at least one object.
            return FloorSlot
                ? Values.Any()
                    ? StateEnum.Occupied
                    : StateEnum.Free
                : StateEnum.None;
        }
    }

    public enum StateEnum
    {
        None,
        Free,
        Occupied
    }
}
