/*
 * Keeps named player stats as strings in the base class's storage, with integers stored as decimal
 * text.
 */
using GARVINOR.Plugins.DataStorage;
using UnityEngine;

namespace GARVINOR.Plugins.Persistence
{
	public abstract class PlayerStatManager:WebSyncPlayerPrefsDataStorageManager<PlayerStat>
	{
		protected PlayerStatManager():base()
		{

		}

		public void SetStat(string statName, string valueStr)
		{
			Debug.LogFormat("SetStat {0}={1}", statName, valueStr);
			bool isNew = false;
			PlayerStat stat = GetObject(statName, false);
			if (stat == null)
			{
				stat = new PlayerStat(statName);
				isNew = true;
			}
			stat.ValueStr = valueStr;
			// A new stat is handed to AddObject; an existing one is changed in place and
			// SaveObjects is called.
			if(isNew) AddObject(stat, true);
			else SaveObjects();
		}

		public void SetStat(string statName, int intValue)
		{
			SetStat(statName, intValue.ToString());
		}

		public string GetStat(string statName, string defaultValueStr=null)
		{
			string key= statName.ToString();
			PlayerStat stat = GetObject(key, false);
			return stat != null ? stat.ValueStr : defaultValueStr;
		}

		public int GetStatInt(string statName, int defaultValue=0)
		{
			string strValue = GetStat(statName);
			// Only a missing stat uses defaultValue; stored text that is not an integer makes
			// int.Parse throw.
			int value = strValue != null ? int.Parse(strValue) : defaultValue;
			return value;
		}

		public void IncrementStat(string statName, int increment=1)
		{
			// A missing stat counts as 0, so the first increment stores "1".
			int currentStat = GetStatInt(statName);
			SetStat(statName, currentStat+increment);
		}
	}
}
