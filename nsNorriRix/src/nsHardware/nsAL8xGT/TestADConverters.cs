using System;

using nsNorriRix.nsHardware.SupportHW;
namespace nsNorriRix.nsHardware.nsAL8xGT
{
	/// <summary>
	/// Summary description for TestADConverters.
	/// </summary>
	/// 


	[Serializable()]
	public class TestADConverters{
		//Values reflect hardware resistor values and minimize loss of A/D
		//resolution from the original measured quantity.
		//Using these values,can convert directly to the nominal physical
		//value.
		//Conversion code for a/d in volts is :
		//	returned_v  = A/D_raw_code * (factor[chan]) - offsets[chan];
		readonly double[] factors = {
										0.02344,	//+5  volts	0 	(25k / 50k)+50k/5)*(FULLSCALE/256)
										0.97656,	//Temperature	1	(1 volt / C)
										0.01626,	//+2.5 volts	2	(50k/100k + 50k)* (FULLSCALE/256)
										0.01626,	//3.3 volt \REF	3	(50k/100k + 50k)* (FULLSCALE/256)
										0.01626,	//-12 volts	4	(50k/100k + 50k)* (FULLSCALE/256)
										0.01626,	//1.9 volt A/D	5	(50k/100k + 50k)* (FULLSCALE/256)
										0.0,		//Ground	6	
										0.01626,	//2.5V/REF6V25	7	(50k/100k + 50k)* (FULLSCALE/256)
										0.05395,	///12 Volts	8	  ((82.5k /13.7k + (82.5k))* (FULLSCALE/256) TPVT error
										0.01626,	//3.3v supp	9	(50k/100k + 50k)* (FULLSCALE/256)
										0.00977,	//1.5 FPGA	10	(100k/200k + 100k)* (FULLSCALE/256)
										0.00977, //1.8 volt mem	11	(100k/200k + 100k)* (FULLSCALE/256)
										0.01626, //2.5 Volt PCI	12	(50k/100k + 50k)* (FULLSCALE/256)
										0.00977,  //0.9 volt REF	13  (100k/200k + 100k)* (FULLSCALE/256)
										0.00977,  //0.9 volt VTT	14  (100k/200k + 100k)* (FULLSCALE/256)
										0.0585, //+15  volts	15 	((30k / 5.1k) + 30k)*  (FULLSCALE/256)
										0.02934, //-5.2 V  AD	16	(50k/10k + 50k)* (FULLSCALE/256)
										0.02344, //4P5 volts	17	(50k/50k + 50k)* (FULLSCALE/256)
										0.01956, //-2.5 volts	18       100k div * 2/256
										0.01956, //-1.5 volts	19	2.5k div * 2/236
										0.01626, //+3.4 volts	20      (50k/100k + 50k)* (FULLSCALE/256)
										0.01626, //	Pll supp	21	(50k/100k + 50k)* (FULLSCALE/256)
										0.01626, //pll low tune	22	(50k/100k + 50k)* (FULLSCALE/256)
										0.01626}; //pll high tune	23	(50k/100k + 50k)* (FULLSCALE/256)
		readonly double[] offsets = {
										0.0,	//+5  volts		0
										50,	//Temperature	1
										0.0,	//+2.5 volts	2
										0.0,	//3.3 volt \REF	3
										0.0,	//-12 volts	4
										0.0,	//1.9 volt A/D	5
										0.0,	//Ground	6	
										0.0,	//2.5V/REF6V25	7
										14.9337, //12 Volts	8
										0.0, //3.3v supp		9
										0.0,	//1.5 FPGA	10
										0.0,  //1.8 volt mem	11
										0.0, //2.5 Volt PCI	12
										0.0, //0.9 volt REF	13
										0.0, //0.9 volt VTT	14
										0.0, //+15  volts	15 
										9.01772, //-5.2 V  AD	16
										0.0, //4P5 volts	17
										4.5, //-2.5 volts	18	
										4.5, //-1.5 volts	19	
										0.0, //+3.4 volts	20
										0.0,	//	Pll supp	21
										0.0, //pll low tune	22
										0.0}; //pll high tune	23
										
		readonly double[] upper={	5.5, //Volts 0
										50.0,//C		1
										2.75,//Volts 2
										3.43,//Volts 3
										3.43,//Volts 4
										1.97,//Volts 5
										0.1, //Volts 6
										2.55,//Volts 7
										-10.2,//Volts 8
										3.43,//volts 9
										1.65,//Volts 10
										1.98,//Volts 11
										2.55,//Volts 12
										0.99,//Volts 13
										0.99,//Volts 14
										13.8,//Volts 15
										-4.8,//Volts 16
										4.75,//Volts 17
										-2.35,//Volts 18
										-1.35,//Volts 19
										3.7,//Volts 20
										3.43,//Volts 21
										3.25,//Volts 22
										3.25};//Volts 23
		readonly double[] lower={
										4.5, //Volts 0
										10.0,//C		1
										2.2,//Volts 2
										3.17,//Volts 3
										3.17,//Volts 4
										1.83,//Volts 5
										-0.1,//Volts 6
										2.45,//Volts 7
										-13.8,//Volts 8
										3.17,//Volts 9
										1.35,//Volts 10
										1.62,//Volts 11
										2.45,//Volts 12
										0.81,//Volts 13
										0.81,//Volts 14
										10.2,//Volts 15
										-5.5,//Volts 16
										4.25,//Volts 17
										-2.65,//Volts 18
										-1.65,//Volts 19
										3.3 ,//Volts 20
										3.17,//Volts 21
										0.0,//Volts 22
										0.0};//Volts 23
		private const int NUM_CHANNELS = 24;



		//control the test A/D chips through the I2C chip.
		//The A/D chips used on this board(s) are ADS7830 by
		//Texas Instruments.
		ADS7830[] ads;


		#region Construction
		public TestADConverters(II2C i2c)
		{

			ads = new ADS7830[3];
			ads[0] = new ADS7830(ref i2c,144);
			ads[1] = new ADS7830(ref i2c,146);
			ads[2] =new ADS7830(ref i2c,148);


			//Bogus read necessary to get valid data on first read.
			ads[0].ReadADC(0);
			ads[1].ReadADC(0);
			ads[2].ReadADC(0);
		}
		#endregion

		private int GetADCNumber (byte chan)
		{
			if (chan >= NUM_CHANNELS )
				throw new exInvalidChannel(chan);
			byte ret = 0;
			if (chan < 8 )
				ret = 0;
			else if (chan < 16)
				ret = 1;
			else
				ret = 2;
			return ret;
		}
		byte GetADCChannelNumber(byte chan)
		{
			return (byte)(chan % 8);
		}
		#region Property Methods
		public string ChanNumToString(int chan)
		{
			switch(chan)
			{
				case 0: return "+5 Volts bus Supply";
				case 1: return "Temperature analog section";
				case 2: return "+2.5 Volts analog supply";
				case 3: return "3.3 Volt ref supply";
				case 4: return "3.3 Volt bus supply";
				case 5: return "1.9 Volt A/D supply";
				case 6: return "Ground Ref";
				case 7: return "2.5V DAC reference";
				case 8: return "-12 Volt bus supply";
				case 9: return "3.3 Volt osc supply";
				case 10: return "1.5 Volt FPGA supply";
				case 11: return "1.8 Volt memory supply";
				case 12: return "2.5 Volt PCI chip supply";
				case 13: return "HSTL-18 reference";
				case 14: return "HSTL-18 termination";
				case 15: return "12 Volt bus supply";
				case 16: return "-5.2 Volt analog A/D";
				case 17: return "4.5 Volt analog supply";
				case 18: return "-2.5 Volts analog supply";
				case 19: return "-1.5 Volts analog supply";
				case 20: return "+3.4 Volts analog supply";
				case 21: return "3.3 Volt PLL supply";
				case 22: return "PLL low tune voltage";
				case 23: return "PLL high tune voltage";
				default:
					throw new exHardware("<HW_8xGT> invalid Test A/D ChanNum");
			}
		}
		public string ChanUnitsToString(int chan)
		{
			switch(chan)
			{
				case 0: return "Volts";
				case 1: return "deg C";
				case 2: return "Volts";
				case 3: return "Volts";
				case 4: return "Volts";
				case 5: return "Volts";
				case 6: return "Volts";
				case 7: return "Volts";
				case 8: return "Volts";
				case 9: return "Volts";
				case 10:return "Volts";
				case 11:return "Volts";
				case 12:return "Volts";
				case 13:return "Volts";
				case 14:return "Volts";
				case 15:return "Volts";
				case 16:return "Volts";
				case 17:return "Volts";
				case 18:return "Volts";
				case 19:return "Volts";
				case 20:return "Volts";
				case 21:return "Volts";
				case 22:return "Volts";
				case 23:return "Volts";
				default:
					throw new exHardware("<HW_8xGT> invalid Test A/D ChanNum");
			}
		}
		public bool Limit(byte chan,double val)
		{
			//For 8G TPVT, the 2.5V DAC reference and the Ground Ref
			//voltages are outside of the ranges.   Problem exists on 
			//2nd rev and later printed circuit assemblies tested in May 2002.
			if (val > upper[chan] || val < lower[chan])
				return true;
			else
				return false;
		}
		string LimitToString(byte chan,double val)
		{
			if (Limit(chan,val))
				return "*";
			else
				return "";
		}


		#endregion

		public int GetADRaw(byte chan)
		{
			int a  = ads[GetADCNumber(chan)].ReadADC(GetADCChannelNumber(chan));
			return a;
		}
		public double GetADValue(byte chan)
		{
			int adread =  ads[GetADCNumber(chan)].ReadADC(GetADCChannelNumber(chan));
			double a = (double)adread *  factors[chan]-offsets[chan];
			return a;
		}

		public string GetADString(byte chan)
		{
			double v = GetADValue(chan);

			string ret = System.String.Format("{0,28} {1,6:f} {2,-5} {3,1}" 
				,ChanNumToString(chan),v,ChanUnitsToString(chan),LimitToString(chan,v));
			return ret;
		}
	}
}
