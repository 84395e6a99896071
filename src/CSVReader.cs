/*
 * Splits CSV text into a grid indexed [column, row]. Fields are separated by commas and records
 * by line breaks (\n or \r\n); a field in double quotes may hold commas and line breaks, and a
 * doubled quote inside it stands for one quote. The grid has one column and one row more than
 * the widest record and the record count, and cells with no field stay null; a final line break
 * adds no record. So "a,b\nc" gives grid[0,0] "a", grid[1,0] "b", grid[0,1] "c", grid[1,1] null,
 * and GetLength(1) is 3.
 */
using System.Collections.Generic;
using System.Text;

public class CSVReader
{
	public static string[,] SplitCsvGrid(string csvText)
	{
		List<List<string>> records = new List<List<string>>();
		List<string> record = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool fieldStarted = false;

		for (int i = 0; i < csvText.Length; i++)
		{
			char c = csvText[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < csvText.Length && csvText[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else
					{
						quoted = false;
					}
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"')
			{
				quoted = true;
				fieldStarted = true;
			}
			else if (c == ',')
			{
				record.Add(field.ToString());
				field.Length = 0;
				fieldStarted = true;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < csvText.Length && csvText[i + 1] == '\n')
				{
					i++;
				}
				record.Add(field.ToString());
				field.Length = 0;
				records.Add(record);
				record = new List<string>();
				fieldStarted = false;
			}
			else
			{
				field.Append(c);
				fieldStarted = true;
			}
		}
		if (fieldStarted || field.Length > 0)
		{
			record.Add(field.ToString());
			records.Add(record);
		}

		int width = 0;
		for (int r = 0; r < records.Count; r++)
		{
			if (records[r].Count > width)
			{
				width = records[r].Count;
			}
		}

		string[,] grid = new string[width + 1, records.Count + 1];
		for (int r = 0; r < records.Count; r++)
		{
			for (int col = 0; col < records[r].Count; col++)
			{
				grid[col, r] = records[r][col];
			}
		}
		return grid;
	}
}
