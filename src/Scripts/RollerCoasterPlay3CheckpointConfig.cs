/*
 * Builds checkpoint settings from a JSON object in which each key holds one checkpoint's fields as
 * strings, and stores them as RollerCoasterPlay3CheckpointItem entries keyed by id for GetById.
 * Fill adds to the existing dictionary, so loading the same id twice throws on the duplicate key.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Miroza.Config;

public class RollerCoasterPlay3CheckpointConfig : IConfig
{
    public Dictionary<int, RollerCoasterPlay3CheckpointItem> _items = new Dictionary<int, RollerCoasterPlay3CheckpointItem>();

    public void Fill(string jsonstr)
    {
        JsonData jsonObj = LitJson.JsonMapper.ToObject(jsonstr);

        foreach (string key in jsonObj.Keys)
        {
            var data = jsonObj[key];
            var item = new RollerCoasterPlay3CheckpointItem();
            // Each numeric field must be present and hold an integer; a missing key gives an empty
            // string, which int.Parse rejects with a FormatException.
            item.id = int.Parse(data.TryGetString("id", string.Empty).Trim());
            item.nextCheckpoint = int.Parse(data.TryGetString("nextCheckpoint", string.Empty).Trim());
            item.startHeight = int.Parse(data.TryGetString("startHeight", string.Empty).Trim());
            item.endHeight = int.Parse(data.TryGetString("endHeight", string.Empty).Trim());
            item.startForce = int.Parse(data.TryGetString("startForce", string.Empty).Trim());
            // grading is split on ';', so an empty value gives a one-element array holding an
            // empty string.
            item.grading = data.TryGetString("grading", string.Empty).Trim().Split(';');
            // starInfo has the form "x,y|x,y", so "1,2|3.5,4" gives (1,2) and (3.5,4); the array
            // keeps one slot per segment and leaves empty segments at Vector2.zero.
            string[] starTexts = data.TryGetString("starInfo", string.Empty).Trim().Split('|');
            item.starInfo = new Vector2[starTexts.Length];
            for (int i = 0; i < starTexts.Length; i++)
            {
                if (!string.IsNullOrEmpty(starTexts[i].Trim()))
                {
                    var v = starTexts[i].Split(',');
                    item.starInfo[i] = new Vector2(float.Parse(v[0]), float.Parse(v[1]));
                }
            }
            // props, presetProps and presetObstacle put '|' between entries and ';' inside one, so
            // "a;b|c" gives ["a","b"] and ["c"]; empty segments are skipped, and an empty field
            // gives an empty list.
            string[] propTexts = data.TryGetString("props", string.Empty).Trim().Split('|');
            item.props = new List<string[]>();
            foreach (var t in propTexts)
            {
                if (!string.IsNullOrEmpty(t))
                {
                    item.props.Add(t.Split(';'));
                }
            }
            string[] presetPropTexts = data.TryGetString("presetProps", string.Empty).Trim().Split('|');
            item.presetProps = new List<string[]>();
            foreach (var t in presetPropTexts)
            {
                if (!string.IsNullOrEmpty(t))
                {
                    item.presetProps.Add(t.Split(';'));
                }
            }
            string[] presetObstacleTexts = data.TryGetString("presetObstacle", string.Empty).Trim().Split('|');
            item.presetObstacles = new List<string[]>();
            foreach (var t in presetObstacleTexts)
            {
                if (!string.IsNullOrEmpty(t))
                {
                    item.presetObstacles.Add(t.Split(';'));
                }
            }
            _items.Add(item.id, item);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that Fill has not loaded.
    /// </summary>
    public RollerCoasterPlay3CheckpointItem GetById(int checkpointId)
    {
        return _items[checkpointId];
    }
}
