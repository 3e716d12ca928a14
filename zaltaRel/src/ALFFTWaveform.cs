using System;
using System.Xml;
using System.Collections;
using System.IO;
using System.Drawing;

using Microsoft.Win32;

namespace zaltaRel {
	/// <summary>
	/// Summary description for ALFFTWaveform.
	/// </summary>
	public class ALFFTWaveform: IXML {

		protected short[] MyWaveformData;
		protected int MyMinValue;
		protected int MyMaxValue;
		protected decimal MyMinVolts;
		protected decimal MyMaxVolts;
		protected decimal MyWaveformStartInSeconds;
		public decimal StartInSeconds {
			get {
				return MyWaveformStartInSeconds;
			}
		}
		public decimal MinVoltage {
			get {
				return MyMinVolts;
			}
		}
		public decimal MaxVoltage {
			get {
				return MyMaxVolts;
			}
		}


		protected decimal MySamplingRateHz = 0;

		protected bool MydBScale = false;
		protected double MyMindB = 0;

		protected string MyConfigNodeName = "ALWaveform";

		public ALFFTWaveform(string XMLText) {
			FromXML(XMLText);
		}
	
		public ALFFTWaveform(sbyte[] NewData, decimal NewWaveformStartSeconds, decimal VoltageRange, decimal SamplingRateHz) {
			InitialWaveformSetup(NewData, -0x80, 0x7f, SamplingRateHz, -VoltageRange / 2, VoltageRange / 2, NewWaveformStartSeconds);
		}

		public ALFFTWaveform(short[] NewData, decimal NewWaveformStartSeconds, decimal VoltageRange, decimal SamplingRateHz) {
			InitialWaveformSetup(NewData, -0x8000, 0x7fff, SamplingRateHz, -VoltageRange / 2, VoltageRange / 2, NewWaveformStartSeconds);
		}

		public ALFFTWaveform(short[] NewData, decimal NewWaveformStartSeconds, decimal VoltageRange, decimal SamplingRateHz, double MindB) {
			InitialWaveformSetup(NewData, -0x8000, 0x7fff, SamplingRateHz, -VoltageRange / 2, VoltageRange / 2, NewWaveformStartSeconds);
			MyMindB = MindB;
			MydBScale = true;
		}
		
		public ALFFTWaveform(sbyte[] NewData, int MinValue, int MaxValue, decimal SamplingRateHz, decimal MinVolts, decimal MaxVolts, decimal NewWaveformStartInSeconds) {
			InitialWaveformSetup(NewData, MinValue, MaxValue, SamplingRateHz, MinVolts, MaxVolts, NewWaveformStartInSeconds);
		}

		public void InitialWaveformSetup(sbyte[] NewData, int MinValue, int MaxValue, decimal SamplingRateHz, decimal MinVolts, decimal MaxVolts, decimal NewWaveformStartInSeconds) {
			short[] new_data = new short[NewData.Length];
			for (int i = 0; i < NewData.Length; i++) new_data[i] = (short) (NewData[i] << 8);
			MyWaveformData = new_data;
			MyMinValue = MinValue << 8;
			MyMaxValue = MaxValue << 8;
			MySamplingRateHz = SamplingRateHz;
			MyMinVolts = MinVolts;
			MyMaxVolts = MaxVolts;
			MyWaveformStartInSeconds = NewWaveformStartInSeconds;
		}

		public void InitialWaveformSetup(short[] NewData, int MinValue, int MaxValue, decimal SamplingRateHz, decimal MinVolts, decimal MaxVolts, decimal NewWaveformStartInSeconds) {
			MyWaveformData = NewData;
			MyMinValue = MinValue;
			MyMaxValue = MaxValue;
			MySamplingRateHz = SamplingRateHz;
			MyMinVolts = MinVolts;
			MyMaxVolts = MaxVolts;
			MyWaveformStartInSeconds = NewWaveformStartInSeconds;
		}

		public ALFFTWaveform(short[] NewData, int MinValue, int MaxValue, decimal SamplingRateHz, decimal MinVolts, decimal MaxVolts, decimal WaveformStartInSeconds) {
			InitialWaveformSetup(NewData, MinValue, MaxValue, SamplingRateHz, MinVolts, MaxVolts, WaveformStartInSeconds);
		}

		public short[] WaveformData {
			get {
				return MyWaveformData;
			}
		}

		public decimal SamplingRateHz {
			get {
				return MySamplingRateHz;
			}
		}

		//Inverted tells whether the X axis increases from left to right, or right to left.
		public decimal ConvertXPixel(long FirstSample, long LengthInSamples, int StartX, int SizeX, bool InvertedX, int Value) {
			int IntermediateValue;

			// 4 dumb cases - works left to right.  If you'd like to invert the X axis, make the SizeX * -1, and
			//then the result will be correct - swapped left and right, yet still in the SAME RANGE!!
			if (!InvertedX) {
				IntermediateValue = Value;
			} else {  throw new Exception("Not implemented.");
			}

			decimal Pixels_Per_Sample = (SizeX - 1) / (decimal)(LengthInSamples - 1);
			return ((IntermediateValue - StartX) / Pixels_Per_Sample) + FirstSample;
		}

		public decimal ConvertXSample(int StartX, int SizeX, bool InvertedX, int Value) {
			return ConvertXSample(0, MyWaveformData.Length, StartX, SizeX, InvertedX, (long) Value);
		}

		public decimal ConvertXSample(long FirstSample, long LengthInSamples, int StartX, int SizeX, bool InvertedX, long Value) {
			long IntermediateValue;

			// 4 dumb cases - works left to right.  If you'd like to invert the X axis, make the SizeX * -1, and
			//then the result will be correct - swapped left and right, yet still in the SAME RANGE!!
			if (!InvertedX) {
				IntermediateValue = Value;
			} else {  throw new Exception("Not implemented.");
			}

			decimal Pixels_Per_Sample = (SizeX - 1) / (decimal)(LengthInSamples - 1);
			return ((IntermediateValue - FirstSample) * Pixels_Per_Sample) + StartX;
		}

		public decimal ConvertXSample(long FirstSample, long LengthInSamples, int StartX, int SizeX, bool InvertedX, decimal Value) {
			decimal IntermediateValue;

			// 4 dumb cases - works left to right.  If you'd like to invert the X axis, make the SizeX * -1, and
			//then the result will be correct - swapped left and right, yet still in the SAME RANGE!!
			if (!InvertedX) {
				IntermediateValue = Value;
			} else {  throw new Exception("Not implemented.");
			}

			decimal Pixels_Per_Sample = (SizeX - 1) / (decimal)(LengthInSamples - 1);
			return ((IntermediateValue - FirstSample) * Pixels_Per_Sample) + StartX;
		}

		protected decimal ConvertYSample(int StartY, int SizeY, bool InvertedY, short Value) {
			int IntermediateValue;
			int RawValueRange = MyMaxValue - MyMinValue;
			if (!InvertedY) {
				IntermediateValue = Value;
			} else {
				// map the value from go from b down to a, instead of a to b.
				IntermediateValue = (RawValueRange - (Value - MyMinValue)) + MyMinValue;
			}

			decimal Pixels_Per_Value = (SizeY - 1) / (decimal) RawValueRange; 
			return ((IntermediateValue - MyMinValue) * Pixels_Per_Value) + StartY;
		}


		public decimal ConvertYVoltage(int StartY, int SizeY, bool InvertedY, decimal Value) {
			if (Value > MyMaxVolts) Value = MyMaxVolts;
			else if (Value < MyMinVolts) Value = MyMinVolts;
			return ConvertYSample(StartY, SizeY, InvertedY, (short) ConvertVoltage(Value));
		}

		protected decimal ConvertVoltage(decimal Value) {
			decimal RawDataValueRange = MyMaxValue - MyMinValue;
			decimal VoltageRange = MyMaxVolts - MyMinVolts;
			decimal VoltageDataRange = RawDataValueRange / VoltageRange;
			VoltageDataRange -= 0.5M; //don't ask me why.... this came out from experiments.
			return VoltageDataRange * Value;
		}

		public decimal ConvertFrequencyToSample(decimal FrequencyInHz, bool Absolute) {
				if (Absolute)
					return (FrequencyInHz + MyWaveformStartInSeconds) / (SamplingRateHz / 2 / MyWaveformData.Length);
				else
					return FrequencyInHz / (SamplingRateHz / 2 / MyWaveformData.Length);
		}

		public decimal ConvertSampleToFrequency(decimal SampleNumber, bool Absolute) {
				if (Absolute)
					return SampleNumber * (SamplingRateHz / 2 / MyWaveformData.Length) - MyWaveformStartInSeconds;
				else
					return SampleNumber * (SamplingRateHz / 2 / MyWaveformData.Length);
		}

		public int[] GetMinMaxBins(long FirstSample, long LengthInSamples, decimal BinSize) {
			int Min = int.MaxValue;
			int Max = int.MinValue;
			short[] data = MyWaveformData;
			ArrayList r = new ArrayList();
			int CurrentBin = (int) (((decimal) FirstSample) / BinSize);

			for (long i = FirstSample; i < FirstSample + LengthInSamples; i++) {
				decimal j = ((decimal) i) / BinSize;
				if (data[i] < Min) Min = data[i];
				if (data[i] > Max) Max = data[i];
				//a bin is done when the count has gone over the bin size...
				if (((int) j) > CurrentBin) {
					r.Add(Min);
					r.Add(Max);
					Max = data[i];
					Min = data[i];
					CurrentBin = (int) j;
				}
			}
			//catch the last bin.
			r.Add(Min);
			r.Add(Max);

			//transform array into an int array.
			int[] rr = (int[]) r.ToArray(typeof(int));
			return rr;
		}

		public Point GetWaveformPoint(long PointSample, long FirstSample, long LengthInSamples, int StartX, int StartY, int SizeX, int SizeY, bool InvertedX, bool InvertedY, out bool PeakPreserved, out decimal SamplesPerBin) {

			PeakPreserved = false;
			SamplesPerBin = 1;
			PeakPreserved = SizeX < LengthInSamples;

			short[] data = MyWaveformData;
			Point[] points = new Point[0];

			long OLength = LengthInSamples;
			if (FirstSample < 0) OLength += FirstSample;
			if (FirstSample + LengthInSamples > WaveformData.Length) OLength += WaveformData.Length - (FirstSample + LengthInSamples);
			long OUpper = Math.Max(FirstSample, 0);
			Point p;

			if ((PointSample >= 0) && (PointSample < data.Length)) {
				p = new Point((int) ConvertXSample(FirstSample, LengthInSamples, StartX, SizeX, InvertedX, PointSample), (int) ConvertYSample(StartY, SizeY, InvertedY, data[PointSample]));
			} else {
				p = new Point((int) ConvertXSample(FirstSample, LengthInSamples, StartX, SizeX, InvertedX, PointSample), (int) ConvertYSample(StartY, SizeY, InvertedY, 0));
			}
			return p;
		}

		public Point[] GetWaveformPoints(long FirstSample, long LengthInSamples, int StartX, int StartY, int SizeX, int SizeY, bool InvertedX, bool InvertedY, out bool PeakPreserved, out decimal SamplesPerBin) {

			PeakPreserved = false;
			SamplesPerBin = 1;
			PeakPreserved = SizeX < LengthInSamples;

			short[] data = MyWaveformData;
			Point[] points = new Point[0];

			long OLength = LengthInSamples;
			if (FirstSample < 0) OLength += FirstSample;
			if (FirstSample + LengthInSamples > WaveformData.Length) OLength += WaveformData.Length - (FirstSample + LengthInSamples);
			long OUpper = Math.Max(FirstSample, 0);

			if (!PeakPreserved) {
				if (OLength > 0) {
					points = new Point[OLength];

					for (long x = OUpper; x < OLength + OUpper; x++) {
						short yy = data[x];
						points[x - OUpper] = new Point((int) ConvertXSample(FirstSample, LengthInSamples, StartX, SizeX, InvertedX, x), (int) ConvertYSample(StartY, SizeY, InvertedY, yy));
					}
				}
			} else {  //data is compressed.  So caluculate the min/max for each bin.
				decimal BinSize = LengthInSamples / (decimal) SizeX;   //size of a bin in samples...  (50 samples per x pixel...)
				int[] ll = GetMinMaxBins(OUpper, OLength, BinSize);
				points = new Point[ll.Length];
				for (int o = 0; o < ll.Length / 2; o++) {
					if (FirstSample > 0) {
						points[o * 2] = new Point((int) o + StartX, (int) ConvertYSample(StartY, SizeY, InvertedY, (short) ll[o * 2]));
						points[o * 2 + 1] = new Point((int) o + StartX, (int) ConvertYSample(StartY, SizeY, InvertedY, (short) ll[o * 2 + 1]));
					} else {
						points[o * 2] = new Point((int) (o + StartX - FirstSample / BinSize), (int) ConvertYSample(StartY, SizeY, InvertedY, (short) ll[o * 2]));
						points[o * 2 + 1] = new Point((int) (o + StartX - FirstSample / BinSize), (int) ConvertYSample(StartY, SizeY, InvertedY, (short) ll[o * 2 + 1]));
					}
				}
			}
			return points;
		}

		public Point[] GetFullWaveformPoints(int StartX, int StartY, int SizeX, int SizeY, bool InvertedX, bool InvertedY, out bool PeakPreserved, out decimal SamplesPerBin) {

			SamplesPerBin = 1;
			PeakPreserved = SizeX < MyWaveformData.Length;

			Point[] points = null;
			short[] data = MyWaveformData;
			if (!PeakPreserved) {
				points = new Point[MyWaveformData.Length];
				for (int x = 0; x < MyWaveformData.Length; x++) {
					short yy = data[x];
					points[x] = new Point((int) ConvertXSample(StartX, SizeX, InvertedX, x), (int) ConvertYSample(StartY, SizeY, InvertedY, yy));
				}
			} else {
				points = new Point[(SizeX-1) * 2];
				decimal BinSize = (decimal) MyWaveformData.Length / (decimal) SizeX;   //size of a bin in samples...  (50 samples per x pixel...)
				SamplesPerBin = BinSize;
				int CurrentBin = 0;
				short Max = short.MinValue;
				short Min = short.MaxValue;
				//determine the best data values to create waveform points... so create.  
				for (int x = 0; x < MyWaveformData.Length; x++) {
					decimal j = ((decimal) x) / BinSize;
					if (data[x] > Max) Max = data[x];
					if (data[x] < Min) Min = data[x];
					//a bin is done when the count has gone over the bin size...
					if (((int) j) > CurrentBin) {
						points[CurrentBin * 2] = new Point((int) ConvertXSample(StartX, SizeX, InvertedX, x), (int) ConvertYSample(StartY, SizeY, InvertedY, Min));
						points[CurrentBin * 2 + 1] = new Point((int) ConvertXSample(StartX, SizeX, InvertedX, x), (int) ConvertYSample(StartY, SizeY, InvertedY, Max));
						Max = data[x];
						Min = data[x];
						CurrentBin = (int) j;
					}
				}

			}
			return points;
		}

		public int Get3dBDownIndexLeft() {

			//scan for the centerish point.
			double CenterValue = short.MinValue; //low number... but not 0.
			int CenterIndex = -1;
			for (int i = 0; i < MyWaveformData.Length; i++) {
				if (MyWaveformData[i] > CenterValue) {
					CenterValue = MyWaveformData[i];
					CenterIndex = i;
				}
			}
			if (CenterValue == short.MinValue) return 0;

			//work left, till the value goes below -3db from center... return this index

			if (!MydBScale) {
				CenterValue -= short.MinValue;
				int i;
				for (i = CenterIndex - 1; i >= 0; i--) {
					double LeftValue = MyWaveformData[i] - short.MinValue;
					double dB = 20 * Math.Log10(LeftValue / CenterValue);
					if (dB <= -3) {
						break;
					}
				}
				return i;
			} else {
				double valueThreshold = CenterValue + (65535 / MyMindB) * 3;
				int i;
				for (i = CenterIndex - 1; i >= 0; i--) {
					if (MyWaveformData[i] < valueThreshold) {
						break;
					}
				}
				return i;
			}
		}

		public int Get3dBDownIndexRight() {

			//scan for the centerish point.
			double CenterValue = short.MinValue; //low number... but not 0.
			int CenterIndex = -1;
			for (int i = 0; i < MyWaveformData.Length; i++) {
				if (MyWaveformData[i] > CenterValue) {
					CenterValue = MyWaveformData[i];
					CenterIndex = i;
				}
			}
			if (CenterValue == short.MinValue) return 0;

			//work right, till the value goes below -3db from center... return this index

			if (!MydBScale) {
				CenterValue -= short.MinValue;
				int i;
				for (i = CenterIndex + 1; i < MyWaveformData.Length; i++) {
					double RightValue = MyWaveformData[i] - short.MinValue;
					if (RightValue == 0) {
						break;
					}
					double dB = 20 * Math.Log10(RightValue / CenterValue);
					if (dB <= -3) {
						break;
					}
				}
				return i;
			} else {
				double valueThreshold = CenterValue + (65535 / MyMindB) * 3;
				int i;
				for (i = CenterIndex + 1; i < MyWaveformData.Length; i++) {
					if (MyWaveformData[i] < valueThreshold) {
						break;
					}
				}
				return i;
			}
		}


		public int Get6dBDownIndexLeft() {

			//scan for the centerish point.
			double CenterValue = short.MinValue; //low number... but not 0.
			int CenterIndex = -1;
			for (int i = 0; i < MyWaveformData.Length; i++) {
				if (MyWaveformData[i] > CenterValue) {
					CenterValue = MyWaveformData[i];
					CenterIndex = i;
				}
			}
			if (CenterValue == short.MinValue) return 0;

			//work left, till the value goes below -6db from center... return this index

			if (!MydBScale) {
				CenterValue -= short.MinValue;
				int i;
				for (i = CenterIndex - 1; i >= 0; i--) {
					double LeftValue = MyWaveformData[i] - short.MinValue;
					double dB = 20 * Math.Log10(LeftValue / CenterValue);
					if (dB <= -6) {
						break;
					}
				}
				return i;
			} else {
				double valueThreshold = CenterValue + (65535 / MyMindB) * 6;
				int i;
				for (i = CenterIndex - 1; i >= 0; i--) {
					if (MyWaveformData[i] < valueThreshold) {
						break;
					}
				}
				return i;
			}
		}

		public int Get6dBDownIndexRight() {

			//scan for the centerish point.
			double CenterValue = short.MinValue; //low number... but not 0.
			int CenterIndex = -1;
			for (int i = 0; i < MyWaveformData.Length; i++) {
				if (MyWaveformData[i] > CenterValue) {
					CenterValue = MyWaveformData[i];
					CenterIndex = i;
				}
			}
			if (CenterValue == short.MinValue) return 0;

			//work right, till the value goes below -6db from center... return this index

			if (!MydBScale) {
				CenterValue -= short.MinValue;
				int i;
				for (i = CenterIndex + 1; i < MyWaveformData.Length; i++) {
					double RightValue = MyWaveformData[i] - short.MinValue;
					if (RightValue == 0) {
						break;
					}
					double dB = 20 * Math.Log10(RightValue / CenterValue);
					if (dB <= -6) {
						break;
					}
				}
				return i;
			} else {
				double valueThreshold = CenterValue + (65535 / MyMindB) * 6;
				int i;
				for (i = CenterIndex + 1; i < MyWaveformData.Length; i++) {
					if (MyWaveformData[i] < valueThreshold) {
						break;
					}
				}
				return i;
			}
		}

		public int GetPeakIndex() {

			//scan for the centerish point.
			double CenterValue = short.MinValue; //low number... but not 0.
			int CenterIndex = -1;
			for (int i = 0; i < MyWaveformData.Length; i++) {
				if (MyWaveformData[i] > CenterValue) {
					CenterValue = MyWaveformData[i];
					CenterIndex = i;
				}
			}
			if (CenterValue == short.MinValue) return 0;
			return CenterIndex;
		}

		public string ToXML() {
			StringWriter MyStringWriter = new StringWriter();
			XmlTextWriter MyTextWriter = new XmlTextWriter(MyStringWriter);
			MyTextWriter.Formatting = System.Xml.Formatting.Indented;

			Config MySettings = null;

			MyTextWriter.WriteStartElement(ConfigNodeName);

			//first, write the settings into an XML tagged section... using my config stuff.
			MySettings = new Config("<Settings/>");
			MySettings["MinValue"] = MyMinValue.ToString();
			MySettings["MaxValue"] = MyMaxValue.ToString();
			MySettings["MinVolts"] = MyMinVolts.ToString();
			MySettings["MaxVolts"] = MyMaxVolts.ToString();
			MySettings["SamplingRateHz"] = MySamplingRateHz.ToString();
			MySettings["WaveformStartInSeconds"] = MyWaveformStartInSeconds.ToString();
			MySettings["WaveformDataLength"] = MyWaveformData.Length.ToString();
			MyTextWriter.WriteRaw(MySettings.ToXML());

			//then, write the data, encoded in base64.
			MyTextWriter.WriteStartElement("Data");
			byte[] data = new byte[MyWaveformData.Length * 2];
			for (int i = 0; i < MyWaveformData.Length; i++) {
				data[i * 2] = (byte) ((MyWaveformData[i] & 0xff00) >> 8);
				data[i * 2 + 1] = (byte) (MyWaveformData[i] & 0xff);
			}
			MyTextWriter.WriteBase64(data, 0, data.Length);
			MyTextWriter.WriteEndElement();

			MyTextWriter.WriteEndElement();
			return MyStringWriter.ToString();
		}

		public string ConfigNodeName {
			get {
				return MyConfigNodeName;
			}
			set {
				MyConfigNodeName = value;
			}
		}

		public void FromXML(string XMLText) {
			StringReader MyStringReader = new StringReader(XMLText);
			XmlTextReader MyTextReader = new XmlTextReader(MyStringReader);
			MyTextReader.XmlResolver = null;
			MyTextReader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;

			//read when element was started...
			if (!MyTextReader.Read()) return;
			ConfigNodeName = MyTextReader.Name; //save the class namespace

			//now, as we go along, read into the settings sub-element.
			bool ii = MyTextReader.Read();  //get rest of text older's configuration.

			int DataLength = 0;
			if (MyTextReader.Name == "Settings") {
				Config MySettings = new Config(MyTextReader.ReadOuterXml());
				MyMinValue = int.Parse(MySettings["MinValue"]);
				MyMaxValue = int.Parse(MySettings["MaxValue"]);
				MyMinVolts = decimal.Parse(MySettings["MinVolts"]);
				MyMaxVolts = decimal.Parse(MySettings["MaxVolts"]);
				MySamplingRateHz = decimal.Parse(MySettings["SamplingRateHz"]);
				MyWaveformStartInSeconds = decimal.Parse(MySettings["WaveformStartInSeconds"]);
				DataLength = int.Parse(MySettings["WaveformDataLength"]);
			}
			if (MyTextReader.Name == "Data") {
				//first, read the base64 info from the data tag into a buffer
				byte[] data = new byte[DataLength * 2];
				int v = MyTextReader.ReadBase64(data, 0, DataLength * 2);
				//next, convert he base64 data into the data array.
				MyWaveformData = new short[DataLength];
				for (int i = 0; i < DataLength; i++) {
					MyWaveformData[i] = (short) ((data[i * 2] << 8) | (data[i * 2 + 1]));
				}
			}
		}


	}
}
