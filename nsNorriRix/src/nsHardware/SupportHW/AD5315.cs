using System;
using nsNorriRix.nsHardware;
using System.Threading;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Exception class for the AD5315 driver.
	/// </summary>
	public class exAD5315 : ApplicationException
	{
		/// <summary>Generic Exception</summary>
		public exAD5315() : base("Unknown AD5315 Exception"){}
		/// <summary>Very Specific Exception</summary>
		public exAD5315(string s) : base(s){}
	}

	/// <summary>
	/// Provides a driver for the AD5315 DAC. This class communicates with the
	/// host interface through the NPIM class which acts as an interface to the
	/// I2C bus on the FPGA.
	/// </summary>
	[Serializable]
	public class AD5315 : IDAC
	{
		/// <summary>I2C command: send a start condition with the address.</summary>
		private const int I2C_START = 8;
		/// <summary>I2C command: write one byte.</summary>
		private const int I2C_WRITE_BYTE = 0;
		/// <summary>I2C command flag: send a stop condition.</summary>
		private const int I2C_SEND_STOP = 4;

		/// <summary>
		/// Reference to the I2C bus
		/// </summary>
		private II2C			i2c;
		/// <summary>
		/// I2C address of the DAC.
		/// </summary>
		private byte			addr;
		/// <summary>
		/// Local copy of the DAC value.
		/// </summary>
		private ushort[]		Value;
		/// <summary>
		/// States machine that defines the state of the DAC.
		/// </summary>
		private eDACState[]		State;

		/// <summary>
		/// Used to manage the settle delay forcing the host to wait the right amount of time.
		/// </summary>
		private int[]			SettleTimes;
		/// <summary>
		/// Accumulates the time that the host must wait until the next DAC
		/// channel has settled.
		/// </summary>
		private int				_SettleTime;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="bus">I2C Bus</param>
		/// <param name="address">I2C address of the DAC</param>
		public AD5315( ref II2C bus, byte address )
		{
			addr = address;
			i2c = bus;
			Value = new ushort[4];
			State = new eDACState[4];
			SettleTimes = new int[4];
			for(int idx=0;idx<4;idx++)
			{
				State[idx] = eDACState.PoweredDown;
				SettleTimes[idx] = 50000;
			}
		}

		/// <summary>
		/// Sets the settle time for a given channel because we don't know which
		/// channels are active at which board.
		/// </summary>
		/// <param name="chan">0 to 3</param>
		/// <param name="value"></param>
		public void SetSettleTime(byte chan, int value)
		{
			if ((chan < 0) || (chan > 3))
				throw new exInvalidChannel(chan);
			SettleTimes[chan] = value;
		}

		/// <summary>
		/// Returns and sets the amount of time the host system should wait
		/// before the DAC has settled.
		/// In units of microseconds.
		/// </summary>
		public int SettleTime
		{
			get { return _SettleTime; }
			set { _SettleTime = value; }
		}

		/// <summary>
		/// Returns the maximum settable value of the DAC.
		/// </summary>
		public int MaxValue
		{
			get { return 4095; }
		}

		/// <summary>
		/// Returns the minimum settable value of the DAC.
		/// </summary>
		public int MinValue
		{
			get { return 0; }
		}

		/// <summary>
		/// If you set the AD5315 to a value of 0x0001 the output will be 300mV
		/// and if you set it to 0xFFF the output is about 2.3V. It is linear
		/// so by subtracting the 0V setting (0xA3) and dividing by (0x09DD)
		/// you can convert from voltage to a DAC setting. For the lab test system,
		/// 0.0993 microvolts/LSB has been measured.
		/// </summary>
		public virtual int Resolution
		{
			get { return 4; }
		}

		/// <summary>
		/// Powers up the AD5315. There are no power savings because the AD5315
		/// is already got a very low power draw. No channels are active.
		/// </summary>
		public void PowerUp()
		{
			for(int idx=0;idx<4;idx++)
			{
				i2c.Data = addr;
				if (!i2c.send_cmd(I2C_START))
				{
					throw new exAD5315("I2C Addressing of AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				byte nib = (byte)(1<<idx);
				i2c.Data = nib;
				if (!i2c.send_cmd(I2C_WRITE_BYTE))
				{
					throw new exAD5315("I2C Write to AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				i2c.Data = 0x20;
				if (!i2c.send_cmd(I2C_WRITE_BYTE))
				{
					throw new exAD5315("I2C Write to AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				i2c.Data = 0x00;
				if (!i2c.send_cmd(I2C_WRITE_BYTE | I2C_SEND_STOP))
				{
					throw new exAD5315("I2C Write to AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				State[idx] = eDACState.Uninitlized;
			}
		}
		/// <summary>
		/// Powers down the AD5315.
		/// </summary>
		public void PowerDown()
		{
			for(int idx=0;idx<4;idx++)
			{
				i2c.Data = addr;
				if (!i2c.send_cmd(I2C_START))
				{
					throw new exAD5315("I2C Addressing of AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				byte nib = (byte)(1<<idx);
				i2c.Data = nib;
				if (!i2c.send_cmd(I2C_WRITE_BYTE))
				{
					throw new exAD5315("I2C Write to AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				i2c.Data = 0xF0;
				if (!i2c.send_cmd(I2C_WRITE_BYTE))
				{
					throw new exAD5315("I2C Write to AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				i2c.Data = 0x00;
				if (!i2c.send_cmd(I2C_WRITE_BYTE | I2C_SEND_STOP))
				{
					throw new exAD5315("I2C Write to AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				State[idx] = eDACState.PoweredDown;
			}
		}

		/// <summary>
		/// Sets the AD5315 channel channel to the specified value.
		/// </summary>
		/// <param name="chan">Channel number to set to: 0 to 3</param>
		/// <param name="data">Digital value from: 0 to 4095</param>
		public void SetDAC(byte chan, ushort data)
		{
			if ((chan < 0) || (chan > 3))
				throw new exInvalidChannel(chan);
			if (State[chan]==eDACState.PoweredDown)
				throw new exDACPoweredDown();
			if ((Value[chan]!=data) || (State[chan]==eDACState.Uninitlized))
			{
				i2c.Data = addr;
				if (!i2c.send_cmd(I2C_START))
				{
					throw new exAD5315("I2C Addressing of AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				byte nib = (byte)(1<<chan);
				i2c.Data = nib;
				if (!i2c.send_cmd(I2C_WRITE_BYTE))
				{
					throw new exAD5315("I2C Write to AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				nib = (byte)(0x20 + ((data>>8) & 0xF));
				i2c.Data = nib;
				if (!i2c.send_cmd(I2C_WRITE_BYTE))
				{
					throw new exAD5315("I2C Write to AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				nib = (byte)(data & 0xFF);
				i2c.Data = nib;
				if (!i2c.send_cmd(I2C_WRITE_BYTE | I2C_SEND_STOP))
				{
					throw new exAD5315("I2C Write to AD5315 address "
						+ addr.ToString("X2") + " Failed");
				}
				Value[chan] = data;
				if (_SettleTime<SettleTimes[chan])
					_SettleTime=SettleTimes[chan];
			}
			State[chan]=eDACState.Ready;
		}

		/// <summary>
		/// Reads back the digital value from the AD5315. Because there are no
		/// register readback functions, this really does nothing and always returns
		/// 0.
		/// </summary>
		/// <param name="chan">Channel number: 0 to 3</param>
		public ushort ReadDAC(byte chan)
		{
			return 0;
		}

		/// <summary>
		/// Reads back a phantom digital value from the AD5315. This phantom value
		/// is held locally and doesn't indicate what the true physical hardware
		/// state is. Use only if you know that the value hasn't been tampered with.
		/// </summary>
		/// <param name="chan">Channel number: 0 to 3</param>
		public ushort ReadPhantom(byte chan)
		{
			if ((chan < 0) || (chan > 3))
				throw new exInvalidChannel(chan);
			if (State[chan]==eDACState.PoweredDown)
				throw new exDACPoweredDown();
			if (State[chan]==eDACState.Uninitlized)
				throw new exDACUninitlized();
			return Value[chan];
		}

		/// <summary>
		/// Sets or Reads the DAC.
		/// </summary>
		public ushort this[byte index]
		{
			get { return ReadPhantom(index); }
			set { SetDAC(index, value); }
		}

		/// <summary>
		/// Waits until the DAC has settled.
		/// </summary>
		public void WaitForSettle()
		{
			TimeSpan ts = new TimeSpan((Int64) (10*_SettleTime));
			Thread.Sleep(ts);
			_SettleTime = 0;
		}
	}
}
