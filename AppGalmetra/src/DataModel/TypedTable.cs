using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Base of the typed tables: rows of type TRow, columns given as name and type pairs, a
	/// text column's type optionally followed by its MaxLength.
	/// </summary>
	public class TypedTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
	{
		private readonly Func<DataRowBuilder, TRow> createRow;

		protected TypedTable(string tableName, Func<DataRowBuilder, TRow> createRow, params object[] columns) : base(tableName)
		{
			this.createRow = createRow;
			for (int i = 0; i < columns.Length; i++)
			{
				if (columns[i] is int)
				{
					Columns[Columns.Count - 1].MaxLength = (int)columns[i];
				}
				else
				{
					Columns.Add((string)columns[i], (Type)columns[++i]);
				}
			}
		}

		public TRow this[int index]
		{
			get { return (TRow)Rows[index]; }
		}

		public int Count
		{
			get { return Rows.Count; }
		}

		protected override Type GetRowType()
		{
			return typeof(TRow);
		}

		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return createRow(builder);
		}

		public IEnumerator<TRow> GetEnumerator()
		{
			foreach (TRow row in Rows)
			{
				yield return row;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Base of the typed rows.
	/// </summary>
	public class TypedRow : DataRow
	{
		protected TypedRow(DataRowBuilder builder) : base(builder)
		{
		}

		/// <summary>
		/// Reads a column as T; DBNull throws StrongTypingException.
		/// </summary>
		protected T get<T>(string column)
		{
			object value = this[column];
			if (value == DBNull.Value)
			{
				throw new StrongTypingException("The value for column '" + column + "' in table '" + Table.TableName + "' is DBNull.", null);
			}
			return (T)value;
		}
	}
}
