/*
 * Base for Unity components that run one API request as a coroutine through Call, sharing
 * error-flag groups and a lazily fetched data manager.
 */
#region using

using UnityEngine;
using System.Collections;
using Obnedor;


#endregion

public abstract class APICall : MonoBehaviour
{

	#region constant

	/// <summary>
	/// Bitwise union of four request-error flags, grouped as network errors.
	/// </summary>
	protected const MFRequestErrorType NetworkError = MFRequestErrorType.Http | MFRequestErrorType.SunServer | MFRequestErrorType.InvalidJSON | MFRequestErrorType.NotConnect;

	protected const MFRequestErrorType SystemError = MFRequestErrorType.AppVersion | MFRequestErrorType.ResourceVersion | MFRequestErrorType.Maintenance;
	#endregion
	
	#region Member

	private DataManager _dataManager;
	
	#endregion
	
	#region - Public Method -
	/// <summary>
	/// Call API async.
	/// </summary>
	public abstract IEnumerator Call();
	#endregion
	
	#region - Protected Method -
	protected DataManager dataManager
	{
		get
		{
			// Fetched on first access and cached; a null result is fetched again next time.
			if(_dataManager == null)
			{
				_dataManager = UserDataUtil.GetDataManager();
			}
			return _dataManager;
		}
	}
	#endregion

}
