/*
 * Holds display strings for a deviation readout: a unit, a number format, and a name plus
 * horizontal and vertical values for point 1, point 2 and a middle point.
 */
namespace CyveLia.ViewModels.Pririzo.PositionView
{
	public class DeviationDataModelDto
	{
		/// <summary>
		/// Every property is a plain settable string with no checks, so any left unset stays null.
		/// </summary>
		public string DeviationUnit { get; set; }
		public string NumberFormatting { get; set; }
		public string Point1Name { get; set; }
		public string Point2Name { get; set; }
		public string PointMiddleName { get; set; }
		public string Point1ValueHorizontal { get; set; }
		public string Point2ValueHorizontal { get; set; }
		public string PointMiddleValueHorizontal { get; set; }
		public string Point1ValueVertical { get; set; }
		public string Point2ValueVertical { get; set; }
		public string PointMiddleValueVertical { get; set; }
	}
}
