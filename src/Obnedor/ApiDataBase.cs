/*
 * Base for server response wrappers. The constructor throws ArgumentException when the request is
 * null, has an error type other than None or AppVersion, has a response code other than "2000", or
 * its data yields no dictionary. Otherwise it keeps that dictionary and the JSON text of the data.
 */
using System;
using System.Collections.Generic;

namespace Obnedor
{
	public class ApiDataBase
	{
		protected Dictionary<string, object> data; //!< サーバーから受け取るデータ部

		public string JsonString { get; private set; }

		public ApiDataBase()
		{
		}

		public ApiDataBase(MFRequestData requestData)
		{
			// 通信失敗
			if (requestData == null)
			{
				throw new ArgumentException();
			}
			
			// 通信エラー系
			if (requestData.errorType != MFRequestErrorType.None 
			 && requestData.errorType != MFRequestErrorType.AppVersion)
			{
				throw new ArgumentException();
			}
			
			if (requestData.responseCode != "2000")
			{
				throw new ArgumentException();
			}
			
			data = Obnedor.UniLib.ObnedorTools.ToSimpleDictionary(requestData.data);
			if(data == null)
			{
				throw new ArgumentException();
			}
			JsonString = MiniJSON.Json.Serialize(requestData.data);
		}
	}
}
