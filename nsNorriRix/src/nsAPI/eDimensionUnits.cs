namespace nsNorriRix.nsAPI
{
	/// <summary>
	/// dimensional units of Ultrasonic SourceParams struct
	/// </summary>
	public enum eDimensionUnits { um, mm, cm, meter, mil, inch };
}
