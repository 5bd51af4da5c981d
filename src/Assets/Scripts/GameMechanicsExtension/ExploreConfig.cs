/*
 * Turns a JSON object of exploration level rows, keyed by level id, into ExploreConfigItem entries
 * held in _items. Fill walks each key, skips id 0, and splits the semicolon and pipe delimited
 * text fields into areas, start and end poses, a star target, star positions, usable components,
 * disabled tracks and camera settings. It adds the item only once every step has succeeded. A row
 * that throws is logged and left out while later rows still load, and Get then looks rows up by
 * id.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public class ExploreConfig : Miroza.Config.IConfig
{

	/// <summary>
	/// Keyed by the parsed JSON key; a duplicate key makes Add throw, so the later row is logged
	/// and dropped rather than replacing the first.
	/// </summary>
	public Dictionary<int, ExploreConfigItem> _items = new Dictionary<int, ExploreConfigItem>();

	public void Fill(string jsonstr)
	{

		JsonData json = JsonMapper.ToObject(jsonstr);

		foreach (var key in json.Keys)
		{

			try
			{
				// 解析json数据
				JsonData data = json[key];

				// A key that is not an integer throws here and the row is skipped through the
				// catch below.
				if(int.Parse(key) == 0)	continue;

				// ID为0的一条配置是为了保证列名在第0行，避免表格列出现问题
                ExploreConfigItem _item = new ExploreConfigItem();
            

				// which Area this level belongs to
                string[] temp = data.TryGetString("areas", string.Empty).Split(';');
				// "2;5" gives [2, 5]; an empty or missing field splits to one empty string, so
				// int.Parse throws and the row is dropped.
				List<int> _areaid = new List<int>();
				foreach (var item in temp)
				{
					_areaid.Add(int.Parse(item));
				}

				_item.m_LevelID = int.Parse(key);
				_item.m_Areas = _areaid;
				// Poses are x;y;z;yaw, e.g. "1.5;0;-3;90" gives position (1.5, 0, -3) and Y angle
				// 90; fewer than four parts throws and drops the row, while extra parts are
				// ignored.
				string[] _pos = data.TryGetString("start",string.Empty).Split(';');
				_item.m_StartPos = new Vector3(float.Parse(_pos[0], CultureInfo.InvariantCulture), float.Parse(_pos[1], CultureInfo.InvariantCulture), float.Parse(_pos[2], CultureInfo.InvariantCulture));
				_item.m_StartPosEulerY = float.Parse(_pos[3], CultureInfo.InvariantCulture);

				_pos = data.TryGetString("end", string.Empty).Split(';');
				_item.m_EndPos = new Vector3(float.Parse(_pos[0], CultureInfo.InvariantCulture), float.Parse(_pos[1], CultureInfo.InvariantCulture), float.Parse(_pos[2], CultureInfo.InvariantCulture));
				_item.m_EndPosEulerY = float.Parse(_pos[3], CultureInfo.InvariantCulture);


				// The mission field is required: empty text throws and drops the row.
				_item.m_TargetStarNumber = int.Parse(data.TryGetString("mission", string.Empty));

				List<Vector3> _stars = new List<Vector3>();
                // Stars are x;y;z groups joined by '|'; empty groups, such as one after a trailing
                // '|', are skipped, and an absent field leaves m_Stars null.
                if (!string.IsNullOrEmpty(data.TryGetString("stars", string.Empty)))
				{
                    string[] _starsstr = data.TryGetString("stars", string.Empty).Split('|');
					foreach (var item in _starsstr)
					{
						if(!string.IsNullOrEmpty(item))
						{
							string[] _starpos = item.Split(';');
							_stars.Add(new Vector3(float.Parse(_starpos[0], CultureInfo.InvariantCulture), float.Parse(_starpos[1], CultureInfo.InvariantCulture), float.Parse(_starpos[2], CultureInfo.InvariantCulture)));
						}
					}

					_item.m_Stars = _stars.ToArray();
				}
				else
				{
					_item.m_Stars = null;
				}

                // Components are name;count pairs joined by '|', e.g. "a;2|b;1"; the dictionary is
                // never null, only empty, and a repeated name throws and drops the row.
                Dictionary<string, int> _useablecomponents = new Dictionary<string, int>();
                if (!string.IsNullOrEmpty(data.TryGetString("components", string.Empty)))
                {
                    string[] components = data.TryGetString("components", string.Empty).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string str in components)
                    {
                        string[] split = str.Split(';');
                        _useablecomponents.Add(split[0], int.Parse(split[1]));
                    }
                }
                _item.m_UseableComponents = _useablecomponents;

                
                List<string> _disableTracks = new List<string>();
                // Unlike components, no listed tracks leaves m_DisableComponents null rather than
                // an empty list.
                if (!string.IsNullOrEmpty(data.TryGetString("disable_tracks", string.Empty)))
                {
                    foreach (string track in data.TryGetString("disable_tracks", string.Empty).Split('|'))
                    {
                        if (!string.IsNullOrEmpty(track))
                        {
                            _disableTracks.Add(track);
                        }
                    }

                    _item.m_DisableComponents = _disableTracks;
                }
                else
				{
					_item.m_DisableComponents = null;
				}


                // camera config
				string cameraPosition = data.TryGetString("camera",string.Empty);
				// Camera text is px;py;pz|qx;qy;qz;qw|pitch|radius. Wrongly shaped parts are only
				// logged and their fields keep their defaults, but a number that fails to parse
				// throws and drops the row.
				if(!string.IsNullOrEmpty(cameraPosition))
				{
					string[] _camConfig = cameraPosition.Split('|');
					if (_camConfig.Length == 4)
					{
                        if (!string.IsNullOrEmpty(_camConfig[0]))
						{
                            string[] _temp = _camConfig[0].Split(';');
							if(_temp.Length == 3)
							{
								_item.m_CameraParentPos = new Vector3(float.Parse(_temp[0], CultureInfo.InvariantCulture), float.Parse(_temp[1], CultureInfo.InvariantCulture), float.Parse(_temp[2], CultureInfo.InvariantCulture));
							}
							else
							{
								LogManager.LogError("cemera pos config error!! targetPos length is not 3");
							}
						}
						else
						{
							LogManager.LogError("cemera pos config error!! targetPos is null");
						}


                        if (!string.IsNullOrEmpty(_camConfig[1]))
						{
                            string[] _temp = _camConfig[1].Split(';');
							if(_temp.Length == 4)
							{
								_item.m_CameraParentRot = new Quaternion(float.Parse(_temp[0], CultureInfo.InvariantCulture), float.Parse(_temp[1], CultureInfo.InvariantCulture), float.Parse(_temp[2], CultureInfo.InvariantCulture), float.Parse(_temp[3], CultureInfo.InvariantCulture));
							}
							else
							{
								LogManager.LogError("cemera rot config error!! targetPos length is not 4");
							}
						}
						else
						{
							LogManager.LogError("cemera pos config error!! targetRot is null");
						}


						if (!String.IsNullOrEmpty(_camConfig[2]))
						{
							_item.m_CameraPitchAngle = float.Parse(_camConfig[2], CultureInfo.InvariantCulture);
						}
						else
						{
							LogManager.LogError("cemera pos config error!! pitchValue is null");
						}

						if (!String.IsNullOrEmpty(_camConfig[3]))
						{
							_item.m_CameraRadius = float.Parse(_camConfig[3], CultureInfo.InvariantCulture);
						}
						else
						{
							LogManager.LogError("cemera pos config error!! cameraRadius is null");
						}
					}
					else
					{
						LogManager.LogError("camera pos config error!! not has four parts sliced by '|' ");
					}
				}

	    
				// add the processed items to all Items
                _items.Add(int.Parse(key), _item);
        
			}
			catch (Exception e)
			{
                Debug.LogError("ExploreConfig.xlsx error:" + e.Message);
				Debug.LogError(e.StackTrace);
			}
		}
	}

    /// <summary>
    /// Returns default(ExploreConfigItem) for an id not loaded, including 0 and rows dropped by
    /// Fill.
    /// </summary>
    public ExploreConfigItem Get(int key)
    {
        if (_items.ContainsKey(key))
        {
            return _items[key];
        }
        else
        {
            return default(ExploreConfigItem);
        }
    }


}
