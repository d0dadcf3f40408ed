namespace Obnedor
{
	/// <summary>
	/// The server's response code, e.g. "2000" for success; compares with a string.
	/// </summary>
	public class MFResponseCode
	{
		public readonly string code;

		public MFResponseCode(string code)
		{
			this.code = code ?? string.Empty;
		}

		public bool isSuccess
		{
			get { return code == "2000"; }
		}

		public static bool operator ==(MFResponseCode responseCode, string code)
		{
			return ReferenceEquals(responseCode, null) ? code == null : responseCode.code == code;
		}

		public static bool operator !=(MFResponseCode responseCode, string code)
		{
			return !(responseCode == code);
		}

		public override string ToString()
		{
			return code;
		}
	}
}
