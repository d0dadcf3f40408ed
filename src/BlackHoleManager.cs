/*
 * Keeps black-hole state in memory and mirrors four of its values into PlayerPrefs under the BH_
 * keys. The flag, counter, black-hole and save-date setters write a key only when the new value
 * differs from the current one, so setting the same value again writes nothing. The limited date,
 * limited word and stage data stay in memory only. Nothing here reads the keys back, so each
 * instance starts from its field defaults.
 */
using UnityEngine;

public class BlackHoleManager : MonoBehaviour {
	public const string BH_SAVE_NAME = "BH_ON_FLAG";
	public const string BH_SAVE_DATE = "BH_DATE_FLAG";
	public const string BH_SAVE_COUNT = "BH_COUNT_FLAG";
	public const string BH_SAVE_LIMIT_FLAG = "BH_LIMIT_FLAG";

	/// <summary>
	/// Starts at 1 and Counter at 5; these defaults reach PlayerPrefs only when a setter changes
	/// them.
	/// </summary>
	int _BlackHole = 1;
	int _Counter = 5;

	/// <summary>
	/// ブラックホールにいることを表すフラグ
	/// </summary>
	/// <value>The pos flag.</value>
	public int Limited_Flag{
		get{
			return _Limited_Flag;
		}
		set{
			if(value != _Limited_Flag){
				_Limited_Flag = value;
				PlayerPrefs.SetInt( BH_SAVE_LIMIT_FLAG,	_Limited_Flag );
			}else{
				_Limited_Flag = value;
			}
		}
	}
	int _Limited_Flag = 0;

	public int Limited_Date{
		get{
			return _Limited_Date;
		}
		set{
			_Limited_Date = value;
		}
	}
	int _Limited_Date = 0;

	/// <summary>
	/// ステージNo
	/// </summary>
	public StageDataColumn BlackHoleStageData;

	/// <value>The limited_ word.</value>
	public string Limited_Word{
		get{
			return _Limited_Word;
		}
		set{
			_Limited_Word = value;
		}
	}
	private string _Limited_Word = string.Empty;
	
	/// <summary>
	/// カウンター
	/// </summary>
	public int Counter{
		get{
			return _Counter;
		}
		set{
			if(value != _Counter ){
				_Counter = value;
				PlayerPrefs.SetInt( BH_SAVE_COUNT,	_Counter );
			}else{
				_Counter = value;
			}
		}
	}

	/// <summary>
	/// ホワイトホールフラグ
	/// </summary>
	public int BlackHole{
		get{
			return _BlackHole;
		}
		set{
			if( value != _BlackHole ){
				PlayerPrefs.SetInt( BH_SAVE_NAME,	value );
			}
			
			_BlackHole = value;
		}
	}

	int _saveDate = 0;
	public int saveDate{
		get{
			return _saveDate;
		}
		set{
			if(value != _saveDate){
				_saveDate = value;
				PlayerPrefs.SetInt( BH_SAVE_DATE,	_saveDate );
			}else{
				_saveDate = value;
			}
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
