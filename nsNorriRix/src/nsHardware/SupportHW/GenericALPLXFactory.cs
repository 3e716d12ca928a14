/*
 * Returns the first board driver whose constructor succeeds, trying GenericALPLX_63, then _52,
 * then _44. Any constructor exception is swallowed, and exHardware is thrown only when all three
 * fail.
 */
namespace nsNorriRix.nsHardware.SupportHW
{
	public static class GenericALPLXFactory
	{
		public static IGenericALPLX generateGenericALPLX()
		{
			// Defaults to board 0.
			return GenericALPLXFactory.generateGenericALPLX(0);
		}

		public static IGenericALPLX generateGenericALPLX(long BoardNumber)
		{
			IGenericALPLX rGenericALPLX;

			try
			{
				rGenericALPLX = new GenericALPLX_63(BoardNumber);
			}

			catch
			{ rGenericALPLX = null;}
			if(rGenericALPLX==null)
				try
				{
					rGenericALPLX = new GenericALPLX_52(BoardNumber);
				}
				catch
				{ rGenericALPLX = null;}
			if(rGenericALPLX==null)
			{
				try
				{
					rGenericALPLX = new GenericALPLX_44(BoardNumber);
				}
				catch
				{ rGenericALPLX = null;}
			}
			if(rGenericALPLX ==null)
				throw new exHardware("Could not find any A/D Boards");

			return rGenericALPLX;
		}
	}
}
