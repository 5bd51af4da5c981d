/*
 * Reads track rows from a JSON object into _items, keyed by the JSON key, with id, icon, name and
 * type taken from each row. Nothing is caught, so a row with a non-numeric id, type or key, or a
 * repeated key, throws out of Fill and stops the load; key 0 is not skipped.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class ExploreTrackConfig: Miroza.Config.IConfig
{
	
	public Dictionary<int, ExploreTrackConfigItem> _items = new Dictionary<int, ExploreTrackConfigItem>();

	public void Fill (string jsonstr)
	{
	    JsonData json = JsonMapper.ToObject(jsonstr);

	    foreach(var key in json.Keys)
	    {

			JsonData data = json[key];
            ExploreTrackConfigItem _item = new ExploreTrackConfigItem();
	        _item.id = int.Parse( data.TryGetString("id", string.Empty));
	        _item.icon = data.TryGetString("icon", string.Empty);
	        _item.name = data.TryGetString("name", string.Empty);
	        _item.type = int.Parse(data.TryGetString("type", string.Empty));

	        _items.Add(int.Parse(key), _item);
	    }

	}

    public ExploreTrackConfigItem Get(int key)
    {
        if (_items.ContainsKey(key))
        {
            return _items[key];
        }
        else
        {
            return default(ExploreTrackConfigItem);
        }
    }






}
