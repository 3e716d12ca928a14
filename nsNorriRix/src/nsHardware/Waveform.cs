using System.Xml.Serialization;

namespace nsNorriRix.nsHardware
{
	/// <summary>
	/// Encapsulates a waveform that can come from a number of diffferent NorriRix products.
	/// </summary>
	public class Waveform
	{
		/// <summary>
		/// Enumerated type for the different types of waveform representations.
		/// </summary>
	  public enum eDataType
		{ 	
			/// <summary>Place holder when this waveform is not yet filled.</summary>
			Unassigned = 0,		
			/// <summary>An 8 bit signed type used on AL8200 platforms.</summary>
			Signed8Bit,			
			/// <summary>An 8 bit unsigned type.</summary>
			Unsigned8Bit,		
			/// <summary>A 12 bit signed type where each value is represented
			/// by 16 bits.</summary>
			Signed12Bit,		
			/// <summary>A 12 bit unsigned type used on pre AL8200 platforms
			/// where each value is represented by 16 bits.</summary>
			Unsigned12Bit,		
			/// <summary>A 16 bit signed version.</summary>
			Signed16Bit,
			/// <summary>A 16 bit unsigned type</summary>
			Unsigned16Bit,		
			/// <summary>Place holder for an unknown type of waveform.</summary>
			Unknown
		}

		/// <summary>Defines the data type used in this waveform block.</summary>
		public eDataType DataType;
	  
			/// <summary>Accessor for an array of raw bytes that denote the waveform data.</summary>
			public byte[] Data;

		/// <summary>
		/// Indicates if this is a full download waveform, which means the
		/// whole waveform buffer was downloaded and not just the part requested.
		/// </summary>
		public bool FullWaveform;

		/// <summary>
		/// Indicates precisely where the data started after the trigger event.
		/// </summary>
		public int WaveformDataStartFromTrigger;

		/// <summary>
		/// Indicates how many extra samples were added to the buffer when 
		/// rounding to the transfer size.
		/// </summary>
		public int FWDExtraSamplesAtStart;

		/// <summary>
		/// Ordered Constructor
		/// </summary>
	  public Waveform()
	  {
		DataType = eDataType.Unassigned;
	  }

		/// <summary>
		/// Returns the number of data points in the waveform that are
		/// vallid.
		/// </summary>
		public int NumDataPoints
		{
			get {
					switch ( DataType )
			  {
						case eDataType.Signed8Bit:
						case eDataType.Unsigned8Bit:
				{
				  return Data.Length;
				}
						case eDataType.Signed12Bit:
						case eDataType.Unsigned12Bit:
						case eDataType.Signed16Bit:
						case eDataType.Unsigned16Bit:
				{
				  return Data.Length/2; 
				}
				
						case eDataType.Unassigned: 
						case eDataType.Unknown:
				{
				  return 0;
				}
			}

					return 0;
		  }
		}

		/// <summary>
		/// Presents the waveform data as an array of shorts compensating
		/// for their packed nature in the raw buffer.
		/// </summary>
		public short[] DataAsShortA
		{
		  get{
		  int i;
		  int n = Data.Length/2;
		  short[] tmpdata = new short[n];
		  for (i = 0; i < n; i++)
		  {
			tmpdata[i] = (short)(Data[2*i] + (Data[2*i+1]<<8));
		  }
		  return tmpdata;
		  }
		}
	}
}
