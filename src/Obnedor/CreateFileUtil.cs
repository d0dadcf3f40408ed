/*
 * Writes sql_insert.sql under Application.dataPath with INSERT rows for stage_data: one world pass
 * (0), 12 courses, 105 stages in course 1 and 100 in each other course, 1205 rows in all.
 */
using System;

using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// ファイルを作成するユーティリティクラス
	/// </summary>
	public sealed class CreateFileUtil
	{
		/// <summary>
		/// SQL
		/// </summary>
		static public void Sql()
		{
			Insert();
		}

		static void Insert()
		{
			string strSql = string.Empty;

			// SQLファイルの出力先
			string logFilePath = Application.dataPath + "/sql_insert.sql";

			// テキストファイル作成
			System.IO.FileInfo	fi		= new System.IO.FileInfo( logFilePath );
			// CreateText overwrites any existing file at this path.
			System.IO.StreamWriter sw	= fi.CreateText();

			// nMaxWorld is 0, so this loop runs once, with world 0.
			for( int nCntWorld = 0, nMaxWorld = 0; nCntWorld <= nMaxWorld; nCntWorld++ )
			{
				for( int nCntCourse = 1; nCntCourse <= 12; nCntCourse++ )				// 全12コース
				{
					int nMaxStage = 100;

					// 1コースだけステージが多い
					if ( nCntCourse == 1 )
					{
						nMaxStage = 105;
					}

					for( int nCntStage = 1; nCntStage <= nMaxStage; nCntStage++ )		// 全105~100ステージ
					{
						int nNacoScale = nCntWorld;
						int nCrease    = nCntCourse;
						int nStage     = nCntStage;
						// The integer overload excludes the upper bound, giving 1 to 99998, with
						// new values on every run.
						int nSeLv      = UnityEngine.Random.Range( 1, 99999 );
						int nArea_f    = 0;

						strSql = string.Format( "INSERT INTO stage_data VALUES({0}, {1}, {2}, {3}, {4});", nNacoScale, nCrease, nStage, nSeLv, nArea_f);

						sw.WriteLine( strSql );
					}
				}
			}

			//ファイルの書き込み終了
			sw.Close();
		}
	}
}
