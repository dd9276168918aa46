/*
 * Holds query results as a column-name-to-ordinal dictionary and jagged row arrays, indexed by row
 * and then by ordinal. The constructor keeps both references as given, so later changes by the
 * caller are visible here, and every accessor reads from them without copying.
 */
using System.Collections.Generic;

namespace DaldaVia.Data.Database
{
	/// <summary>
	/// Slim-down DataTable which contains less data than the original DataTable.
	/// </summary>
	public class SlimDataTable
	{
		private Dictionary<string, int> ordinals;
		private object[][] rows;

		/// <summary>
		/// Initializes a new instance of the <see cref="SlimDataTable"/> class.
		/// </summary>
		/// <param name="ordinals">ordinals.</param>
		/// <param name="rows">rows.</param>
		public SlimDataTable(Dictionary<string, int> ordinals, object[][] rows)
		{
			this.ordinals = ordinals;
			this.rows = rows;
		}

		/// <summary>
		/// Gets the ordinal data structure.
		/// </summary>
		/// <value>Initialized data ordinals.</value>
		public IEnumerable<KeyValuePair<string, int>> Ordinals
		{
			// Exposes the dictionary itself as an enumerable.
			get { return this.ordinals; }
		}

		/// <summary>
		/// Gets the count of ordinals.
		/// </summary>
		/// <value>Count of ordinals.</value>
		public int MaxOrdinal
		{
			get
			{
				// The number of columns, not the highest ordinal: three columns with ordinals 0 to
				// 2 give 3.
				return this.ordinals.Count;
			}
		}

		/// <summary>
		/// Gets the count of rows.
		/// </summary>
		/// <value>Count of rows.</value>
		public int RowCount
		{
			get
			{
				return this.rows.Length;
			}
		}

		/// <summary>
		/// Gets the row data.
		/// </summary>
		/// <value>The array of row data.</value>
		public IEnumerable<object[]> Rows
		{
			get
			{
				return this.rows;
			}
		}

		/// <summary>
		/// Gets the zero based ordinal the specific column name.
		/// </summary>
		/// <param name="columnName">The name of the column.</param>
		/// <returns>-1 if the name was not found, otherwise the zero based ordinal.</returns>
		public int GetOrdinal(string columnName)
		{
			int result = -1;
			// A missing name returns -1; a null name makes the dictionary throw
			// ArgumentNullException.
			if (this.ordinals.TryGetValue(columnName, out result))
			{
				return result;
			}

			return -1;
		}

		/// <summary>
		/// Gets the specific row data.
		/// </summary>
		/// <param name="index">Index of the row.</param>
		/// <returns>Array of row data.</returns>
		public object[] GetRow(int index)
		{
			// An index outside 0 to RowCount - 1 throws IndexOutOfRangeException.
			return this.rows[index];
		}

		/// <summary>
		/// Gets the specific data element based on the row and ordinal.
		/// </summary>
		/// <param name="row">row.</param>
		/// <param name="ordinal">ordinal.</param>
		/// <returns>data element object.</returns>
		public object GetValue(int row, int ordinal)
		{
			return this.rows[row][ordinal];
		}

		/// <summary>
		/// Gets the specific data element based on the row and ordinal.
		/// </summary>
		/// <typeparam name="T">The exact type of the data element..</typeparam>
		/// <param name="row">row.</param>
		/// <param name="ordinal">ordinal.</param>
		/// <returns>data element object.</returns>
		public T GetValue<T>(int row, int ordinal)
		{
			// This is an unboxing cast, so for value types the stored type must match T exactly; a
			// DBNull, or a boxed int read as long, throws InvalidCastException.
			return (T)this.rows[row][ordinal];
		}
	}
}
