/*
 * Stores one string per PlayerPrefs key as JSON together with a lesson id. getDataSaved returns
 * that string only when the key exists and the stored id matches the requested one. Otherwise it
 * returns null, and SaveData overwrites whatever the key held.
 */
using UnityEngine;


namespace  QuanoLio{

public class DataSave
{
	public int _idLesson;
    public string _data;
}
public class SaveOffline 
{

    public DataSave _dataSave;

        public string getDataSaved(int _idLessonInput, string _keySave)
	{
		DataSave _getSave = new DataSave();

		if(PlayerPrefs.HasKey(_keySave))
        {

            _getSave = JsonUtility.FromJson<DataSave>(PlayerPrefs.GetString(_keySave));
            // Every read that finds the key writes an error-level log with both ids.
            Debug.LogError("_id Save: " + _getSave._idLesson.ToString() + "  -: input: " + _idLessonInput.ToString());
            if(_idLessonInput == _getSave._idLesson)
			{
				return _getSave._data;
			}
            else
            {
                return null;
            }

        }
		else
		{
			return null;
		}
	}

	public void SaveData(int _idSave, string _dataSave, string _keySave)
	{
        DataSave _data = new DataSave
        {
            _idLesson = _idSave,
            _data = _dataSave,
        };
        string JSData = JsonUtility.ToJson(_data);
        PlayerPrefs.SetString(_keySave, JSData);
    }
    }
}
