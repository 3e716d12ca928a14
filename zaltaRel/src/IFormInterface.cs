using nsNorriRix.nsAPI;					//for NorriRix class

namespace zaltaRel
{
	public delegate void delegateMeasurementCursorChanged();
	/// <summary>
	/// Interface to a display form.
	/// </summary>
	/// 
	public delegate void delegateFreeRunError(string error);

	public interface IFormInterface
	{
		event delegateFreeRunResult eventFreeRunResult;
		event delegateFreeRunError eventFreeRunError;
		
		// we need these in the design time and also
		// in the config files (now that we are not relying
		// on VS to do the design time controls.
		int FreeRunSleep { get; set ; }
		string MyName{ get; }
		ALGateScopeControl GateControl { get;}
	}
}
