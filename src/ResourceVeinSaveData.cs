/*
 * Serializable save record holding a resource vein's Id and Capacity.
 */
using System;

[Serializable]
public class ResourceVeinSaveData
{
    public int Id;
    public int Capacity;
}
