using System.Windows.Forms;

namespace WELNOLIO
{
	/// <summary>
	/// Cells of the calibration grid that store a value only when it differs from the one they hold,
	/// as .NET's cells do. Mono's cells raise CellValueChanged and invalidate on every assignment of
	/// another object, even an equal one; CalibVars_Paint sets the grid's cells on each paint, so under
	/// Mono the grid repainted without end and Application.DoEvents never returned (a Mono workaround).
	/// </summary>
	class CalibTextBoxCell : DataGridViewTextBoxCell
	{
		protected override bool SetValue(int rowIndex, object value)
		{
			return Equals(GetValue(rowIndex), value) || base.SetValue(rowIndex, value);
		}
	}

	class CalibButtonCell : DataGridViewButtonCell
	{
		protected override bool SetValue(int rowIndex, object value)
		{
			return Equals(GetValue(rowIndex), value) || base.SetValue(rowIndex, value);
		}
	}
}
