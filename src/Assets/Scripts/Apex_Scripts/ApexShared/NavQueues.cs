/*
 * Serializable record of one navigation step: a Type tag, a primary and a secondary pose (position
 * plus rotation), and the Room it concerns.
 */
using Apex;
using Apex.Services;
using Apex.WorldGeometry;
using System;
using UnityEngine;

[Serializable]
public class NavQueue
{
    public enum Type
    {
        None,
        ExitRoom,
        EnterRoom,
        SameRoom,
        Simple,
        Seated,
        HeightAware
    }
    public Type type;
    public Vector3 pos;
    public Quaternion rot;
    public Vector3 secPos;
    public Quaternion secRot;
    public Room room;
}
