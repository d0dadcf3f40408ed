/// <summary>
/// Beginner user check.
/// </summary>
using UnityEngine;
using Obnedor;

public class BeginnerUserCheck : MonoBehaviour
{
	[SerializeField] private GameObject[] m_ControledObject;

	// Use this for initialization
	void Start ()
	{
		Check();
	}
	/// <summary>
	/// Check runs from Start and can be called again later. Every listed object is shown only when
	/// CheckBeginnerUser returns false, and hidden otherwise.
	/// </summary>
	public void Check()
	{
		ShanghaiStatus shanghai_status = UserDataUtil.GetShanghaiStatus();
		bool flag = shanghai_status.CheckBeginnerUser();

		for(int i = 0; i < m_ControledObject.Length; i++)
		{
			m_ControledObject[i].SetActive(!flag);
		}
	}
}
