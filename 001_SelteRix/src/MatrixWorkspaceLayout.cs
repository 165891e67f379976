/*
 * Tracks which cells of a grid are taken so that panels can be placed without overlapping. Public
 * methods take 1-based row and column numbers and shift them to 0-based indexes into an array
 * stored as [row, column]. DoesPanelFit tests a position against the panel's preferred size, and
 * then FitPanel marks the cells of its actual Height and Width and records the position.
 */
namespace SelteRix
{
	class MatrixWorkspaceLayout
	{
		private bool[,] _Matrix;
		private int _Columns;
		private int _Rows;

		public MatrixWorkspaceLayout(int maxColumns, int maxRows)
		{
			Initialize(maxColumns, maxRows);
		}

		public void Clear()
		{
			for (int row = 0; row <= _Matrix.GetUpperBound(0); row++)
				for (int column = 0; column <= _Matrix.GetUpperBound(1); column++)
					_Matrix[row, column] = false;
		}

		public int Columns
		{
			get { return _Columns; }
			set { _Columns = value; }
		}

		public int Rows
		{
			get { return _Rows; }
		}

		private void Initialize(int maxColumns, int maxRows)
		{
			_Matrix = new bool[maxRows, maxColumns];
			_Columns = maxColumns;
			// Rows holds the lowest occupied row and stays 0 until a panel is fitted.
			_Rows = 0;
			Clear();
		}

		public bool IsCellFree(int row, int column)
		{
			return !_Matrix[row - 1, column - 1];
		}

		public bool DoesPanelFit(IWorkingAreaPanel panel, int row, int column)
		{
			bool fits = true;
			for (int currentRow = row; currentRow < row + panel.PreferredHeight; currentRow++)
			{
				if (currentRow > _Matrix.GetUpperBound(0) + 1)
					fits = false;
				else
					for (int currentColumn = column; currentColumn < column + panel.PreferredWidth; currentColumn++)
					{
						// Example: with 3 columns, a 2-wide panel at column 2 needs columns 2 and
						// 3 and can fit, but at column 3 it needs column 4 and fails.
						if ((currentColumn > _Columns) || (!IsCellFree(currentRow, currentColumn)))
						{
							fits = false;
							break;
						}
					}
				if (!fits) break;
			}

			return fits;
		}

		public void FitPanel(IWorkingAreaPanel panel, int row, int column)
		{
			// X holds the column and Y holds the row.
			panel.MatrixPosition = new System.Drawing.Point(column, row);

			for (int currentRow = row; currentRow < row + panel.Height; currentRow++)
				for (int currentColumn = column; currentColumn < column + panel.Width; currentColumn++)
					_Matrix[currentRow - 1, currentColumn - 1] = true;

			// Example: a 2-high panel at row 3 raises Rows to 4.
			if (row + panel.Height - 1 > _Rows)
				_Rows = row + panel.Height - 1;
		}
	}
}
