/*
 * Parses a stage table text asset into StageDataColumn rows: each line that is not blank or '#'
 * must split on commas into exactly seven fields, and numbers are parsed with the invariant
 * culture, so decimals use '.'. A row with another field count, or a field that fails to parse,
 * throws and stops the whole table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// ステージテーブル1つ (TextAsset "Param/&lt;name&gt;"). The text has one stage a line,
	/// "stage,level,seed,layout,set24rate,stacking,mode"; blank lines and lines starting with '#'
	/// are skipped.
	/// </summary>
	public class StageData
	{
		public StageData(TextAsset table)
		{
			StageList = new List<StageDataColumn>();

			foreach (string line in table.text.Split('\n'))
			{
				// Trim also strips the '\r' that CRLF line endings leave after splitting on '\n',
				// so such tables parse the same.
				string row = line.Trim();
				if (row.Length == 0 || row.StartsWith("#"))
				{
					continue;
				}

				string[] cols = row.Split(',');
				if (cols.Length != 7)
				{
					throw new FormatException(table.name + ": a row needs 7 columns: " + row);
				}

				StageList.Add(new StageDataColumn(
					int.Parse(cols[0], CultureInfo.InvariantCulture),
					int.Parse(cols[1], CultureInfo.InvariantCulture),
					int.Parse(cols[2], CultureInfo.InvariantCulture),
					cols[3].Trim(),
					float.Parse(cols[4], CultureInfo.InvariantCulture),
					int.Parse(cols[5], CultureInfo.InvariantCulture),
					int.Parse(cols[6], CultureInfo.InvariantCulture)));
			}
		}

		/// <summary>テーブルの行(ステージ番号順)</summary>
		public List<StageDataColumn> StageList { get; private set; }
	}
}
