/*
 * Declares only enums and delegate signatures, with no behavior: display, mouse, gate-edit, peak,
 * waveform, thickness and annotation modes, plus callback shapes for gate and gate-tree changes
 * and mouse movement.
 */
using System;
using System.Windows.Forms;


namespace zaltaRel
{
	/// <summary>
	/// No explicit values are assigned, so members number from zero in declaration order, and
	/// reordering them changes any stored numbers.
	/// </summary>
	public enum eDisplayMode
	{
		Single,
		All_Same,
		All_Own
	};

	public enum ALScopeMouseMode
	{
		None,
		Zoom,
		Pan,
		Gates,
		RegionZoomX,
	}

	public enum ALGateMouseMode
	{
		Resize,
		Threshold,
		Move,
		ThresholdMove,
		StandardXLocation,
		StandardYLocation,
	}

	public enum ALPeakMode
	{
		Absolute,
		RisingEdgeCrossing,
		FallingEdgeCrossing,
		Data
	}

	public enum ALWaveformDisplayMode
	{
		Normal,
		FitPoints,
		FullWaveform,
		Rectified,
		Ghosted

	}

	public enum ALThicknessDrawingMode
	{
		AbsolutePeak,
		PositivePeak,
		NegativePeak,
		RisingEdge,
		FallingEdge
	}

	public enum ALAnnotationMode
	{
		All,
		Selected,
		None
	}

	public delegate void delegateNewGateTreeSelected(ALGateTree NewGateTree);
	public delegate void delegateGateModified();
	public delegate void delegateGateTreeModified();
	public delegate void delegateGateTreeGateModified();
	public delegate void delegateSelectedGateChanged();
	public delegate void delegateMouseChanged(decimal X, decimal Y);

}
