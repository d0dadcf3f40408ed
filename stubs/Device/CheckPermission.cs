// Stand-in for the Android permission plugin: whether the app holds the named permissions, and
// whether the player rejected the request for good. On this machine every permission is granted.
public static class CheckPermission
{
	public static bool isRejected
	{
		get { return false; }
	}

	public static bool CheckPermissions(string[] permissions)
	{
		return true;
	}
}
