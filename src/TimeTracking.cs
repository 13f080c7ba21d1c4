/*
 * Owns named trackers and a property map kept as JSON in TimeData.txt under the persistent data
 * path. Each tracker is added once by name; UpdateTimer then hands the same time to each in the
 * order they were added, and LoadProperties and SaveProperties read and write the map.
 */
using System;
using System.IO;
using System.Collections.Generic;
using RalraRix.Data;
using UnityEngine;

public class TimeTracking
{
	private PropertyMap _timeProperties = new PropertyMap();
	public PropertyMap TimeProperties
	{
		get { return _timeProperties; }
	}

	private Dictionary<string, TimeTracker> trackers = new Dictionary<string, TimeTracker>();
	public Dictionary<string, TimeTracker> Trackers
	{
		get { return trackers; }
	}

	/// <summary>
	/// Holds the same trackers as the dictionary but keeps the order they were added in, which
	/// UpdateTimer walks; the dictionary serves lookup by name.
	/// </summary>
	private List<TimeTracker> trackerlist = new List<TimeTracker>();
	public void AddTracker(TimeTracker tracker) {
		// The parent is set before the duplicate check, so a rejected duplicate still points at
		// this instance.
		tracker.SetParent(this);
		if (trackers.ContainsKey(tracker.Name))
		{
			Logger.Log (Logger.Channel.Pasi, "Already contains: " + tracker.Name);
		}
		else
		{
			trackers.Add(tracker.Name,tracker);	
			trackerlist.Add(tracker);
		}
	}
		
	public void UpdateTimer (DateTime now) 
	{
		for (int i = 0; i < trackerlist.Count; i++)
			trackerlist[i].Update(now);
	}

	public void LoadProperties() {
		string filePath = Path.Combine(Application.persistentDataPath, "TimeData.txt");

		DAO dao = new DAO();
		MiniJSON.JSON jsonFromFile;

		PropertyMap data = null;
		if (dao.LoadJSONObject(filePath, out jsonFromFile))
		{	
			// An empty serialized string leaves data null, so the current map is kept.
			if (jsonFromFile.serialized.Length > 0)
			{
				data = (PropertyMap)jsonFromFile;
			}			
			if (data != null)
			{
				_timeProperties = data;
			}
		}
		else
		{				
			Debug.LogWarning("<color=red>no TimeData</color>");
		}
	}

	public void SaveProperties() {
		if (_timeProperties == null)
		{
			Debug.Log("<color=red>No save data..</color>");
			return;
		}
		string saveLocation = Path.Combine(Application.persistentDataPath, "TimeData.txt");

		DAO dao = new DAO();
		MiniJSON.JSON json = (MiniJSON.JSON)_timeProperties;
		if (dao.SaveJSONString(saveLocation, json.serialized))
		{
			Debug.Log("<color=Green>Game Saved</color>");
		}
	}
}
