/*
 * Holds one checkpoint's settings: next checkpoint, heights, start force, star grading counts, and
 * prop, preset prop and obstacle rows kept as string arrays.
 */
using System.Collections.Generic;
using UnityEngine;

public class RollerCoasterPlay3CheckpointItem
{
    public int id;
    public int nextCheckpoint;
    public int startHeight;
    public int endHeight;
    public int startForce;
    //过关星数;二星星数;三星星数
    public string[] grading;
    public Vector2[] starInfo;
    //name;count;segments;angle
    public List<string[]> props;
    //name;x;y;width;angle
    public List<string[]> presetProps;
    //name;x;y;scale;angle
    public List<string[]> presetObstacles;
}
