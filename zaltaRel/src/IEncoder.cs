namespace zaltaRel
{
	/// <summary>
	/// Interface to an encoder counter.
	/// </summary>
	public interface IEncoder
	{
		int CurrentCount { get; }
		int LowerLimit { get;set;}
		int UpperLimit { get;set;}
		int Increment { get;set;}
		void ClearCounter();
	}

	public interface IMultiEncoder
	{
		IEncoder [] Encoders { get; }
	}
}
