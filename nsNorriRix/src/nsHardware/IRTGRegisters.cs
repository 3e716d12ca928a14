/*
 * Get and set access to RTG registers, each typed to its width: three 16-bit thresholds,
 * PD-prefixed fields and two 32-bit RTGREF words.
 */
using System;

namespace nsNorriRix.nsHardware
{
	public interface IRTGRegisters
	{
		UInt16 THRESH1 {get;set;}
		UInt16 THRESH2 {get;set;}
		UInt16 THRESH3 {get;set;}

		byte PDTRANS {get;set;}
		UInt32 PDOFF {get;set;}
		UInt32 PDGLEN {get;set;}
		UInt16 PDTHRES {get;set;}
		byte PDMODEEN {get;set;}
		byte PDMODEABS {get;set;}

		UInt32 RTGREF0{get;set;}
		UInt32 RTGREF1{get;set;}

		byte PDENABLE {get;set;}

	}
}
