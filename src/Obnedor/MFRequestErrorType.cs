namespace Obnedor
{
	/// <summary>
	/// What went wrong with a server request, as bits. None, Non and Valid all mean no error.
	/// </summary>
	[System.Flags]
	public enum MFRequestErrorType
	{
		None = 0,
		Non = 0,
		Valid = 0,
		Http = 1 << 0,             // the server answered with an HTTP error status
		SunServer = 1 << 1,        // the server's own failure (the stand-in reports none)
		InvalidJSON = 1 << 2,      // the reply is not the expected JSON
		NotConnect = 1 << 3,       // no connection to the server
		AppVersion = 1 << 4,       // the server asks for a newer app (LastAppVersionResult "ng")
		ResourceVersion = 1 << 5,  // newer resources exist (the stand-in reports none)
		Maintenance = 1 << 6,      // the server is under maintenance
		Abort = 1 << 7,            // the request was abandoned (the stand-in reports none)
		All = Http | SunServer | InvalidJSON | NotConnect | AppVersion | ResourceVersion | Maintenance | Abort,
	}
}
