/*
 * Plain data shapes for hardware capabilities: for each gate type, its name, count and the gates
 * it can follow, plus sample rates and channels.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;

namespace nsNorriRix
{
	namespace nsAPI
	{
		public struct GateCapabilities
		{
			public string Name;
			public Int32 Count;
			public string[] CanFollow; 
			public GateCapabilities(string name, int count, string[] canfollow)
			{
				Name = name;
				Count = count;
				CanFollow = canfollow;
			}

		}

		public class Capabilities
		{
			public Frequency[] SampleRates;
			public ChanCaps[] Channels;
		}		
	}
}
