namespace Obnedor
{
	/// <summary>
	/// The result of one server request: the error bits, the response code, the reply's data
	/// (null when there is none) and the server's message.
	/// </summary>
	public class MFRequestData
	{
		public MFRequestErrorType errorType = MFRequestErrorType.None;
		public MFResponseCode responseCode = new MFResponseCode(string.Empty);
		public object data;
		public string errorMessage = string.Empty;
	}
}
