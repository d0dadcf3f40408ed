namespace Obnedor
{
	/// <summary>
	/// Other name of the request error kinds.
	/// </summary>
	public static class MFError
	{
		public static class Type
		{
			public const MFRequestErrorType None = MFRequestErrorType.None;
		}
	}
}
