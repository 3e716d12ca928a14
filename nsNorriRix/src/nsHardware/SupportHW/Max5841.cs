/*
 * Drives a four-channel DAC through an I2C bus object and caches each channel's value, power state
 * and settle time. PowerUp must run before any write: it moves every channel from powered-down to
 * uninitialized. The first SetDAC on a channel then always goes out to the bus and marks the
 * channel ready. Each write raises a pending settle time, which WaitForSettle sleeps for and then
 * clears. Reads come either from the device through ReadDAC or from the cache through ReadPhantom
 * and the indexer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using nsNorriRix.nsHardware.SupportHW;

namespace nsNorriRix.nsHardware.SupportHW
{
	/// <summary>
	/// Summary description for MAXim5841.
	/// </summary>
	[Serializable]
	public class Max5841 : IDAC
	{
		private II2C i2c; // class to do i2c stuff
		private byte addr;	// address of Max5841
		private UInt16[] Value;
		private eDACState[] State;
		private int[] SettleTimes;
		/// <summary>
		/// Largest settle time owed by writes since the last WaitForSettle, in microseconds as
		/// WaitForSettle converts it.
		/// </summary>
		private int _SettleTime;

		/// <summary>
		/// All four channels start powered down with a settle time of 50000, which WaitForSettle
		/// turns into 50 ms.
		/// </summary>
		public Max5841(ref II2C bus, byte address)
		{
			addr = address;
			i2c = bus;

			// all DACs uninitalized until we do a power up
			Value = new UInt16[4];
			State = new eDACState[4];
			SettleTimes = new int[4];
			for (int i=0;i<4;i++)
			{
				State[i] = eDACState.PoweredDown;
				SettleTimes[i] = 50000;
			}
		}

		public void SetSettleTime(byte chan, int value)
		{
			if (chan > 3) throw new exInvalidChannel(chan);
			SettleTimes[chan] = value;
		}

		public int SettleTime
		{
			get { return _SettleTime; }
			set
			{
				_SettleTime = value;
			}
		}

		#region IDAC Members

		public int MaxValue => 4095;

		public int MinValue => 0;

		public int Resolution => 4;

		public void PowerUp()
		{
			i2c.Data = this.addr;	// select the Max5841
			// Each bus step that reports failure throws exMax5841 naming the address in hex, and
			// State is left unchanged because it is only updated at the end.
			if (!i2c.send_cmd(8)) throw new exMax5841("I2C Addressing of Max5841 address "+this.addr.ToString("X2")+" Failed");
			i2c.Data = 0xF0;	// Select the Reset/Fast Mode register
			if (!i2c.send_cmd(0)) throw new exMax5841("I2C Write to Max5841 address "+this.addr.ToString("X2")+" Failed");
			i2c.Data = 0x3C;	// Write the Reset Code
			// this will power up the MAX5841
			if (!i2c.send_cmd(4)) throw new exMax5841("I2C Write to Max5841 address "+this.addr.ToString("X2")+" Failed");
			for (int i=0; i<4; i++) State[i] = eDACState.Uninitlized;
			
		}

		public void PowerDown()
		{
			i2c.Data = this.addr;	// select the Max5841
			if (!i2c.send_cmd(8)) throw new exMax5841("I2C Addressing of Max5841 address "+this.addr.ToString("X2")+" Failed");
			i2c.Data = 0xF0; // Select the Reset/Fast Mode register
			if (!i2c.send_cmd(0)) throw new exMax5841("I2C Write to Max5841 address "+this.addr.ToString("X2")+" Failed");
			i2c.Data = 0x3D; // Write the Shut Down Code
			if (!i2c.send_cmd(4)) throw new exMax5841("I2C Write to Max5841 address "+this.addr.ToString("X2")+" Failed");
			for (int i=0; i<4; i++) State[i] = eDACState.PoweredDown;
		}

		public void SetDAC(byte chan, UInt16 data)
		{
			if (chan > 3) throw new exInvalidChannel(chan);
			if (State[chan] == eDACState.PoweredDown) throw new exDACPoweredDown();
			// An unchanged value is not resent, except on the first write after power-up while the
			// channel is still uninitialized; either way the channel ends ready.
			if (Value[chan] != data || State[chan] == eDACState.Uninitlized)
			{
				i2c.Data = this.addr;
				if (!i2c.send_cmd(8)) throw new exMax5841("I2C Addressing of Max5841 address "+this.addr.ToString("X2")+" Failed");
				// The first byte packs the channel into bits 4-5 and the top four bits of a 12-bit
				// value below them; e.g. channel 2 with data 0x0ABC sends 0x2A, then 0xBC.
				byte tmp = (byte)(( (chan & 0x03)<<4) | (data>>8));
				i2c.Data = tmp;
				if (!i2c.send_cmd(0)) throw new exMax5841("I2C Write to Max5841 address "+this.addr.ToString("X2")+" Failed");
				tmp = (byte)(data & 0xFF);
				i2c.Data = tmp;
				if (!i2c.send_cmd(4)) throw new exMax5841("I2C Write to Max5841 address "+this.addr.ToString("X2")+" Failed");
				Value[chan] = data;
				// Keeps the longest settle time among channels written since the last wait, so one
				// WaitForSettle covers them all.
				if (_SettleTime < SettleTimes[chan]) _SettleTime = SettleTimes[chan];
			}

			State[chan] = eDACState.Ready;
		}

		public UInt16 ReadDAC(byte chan)
		{
			byte cmd;
			switch (chan)
			{
				case 0: cmd=0xF1; break;
				case 1: cmd=0xF2; break;
				case 2: cmd=0xF4; break;
				case 3: cmd=0xF8; break;
				default:
					throw new exInvalidChannel(chan);
			}

			if (State[chan] == eDACState.PoweredDown) throw new exDACPoweredDown();
			if (State[chan] == eDACState.Uninitlized) throw new exDACUninitlized();
			i2c.Data = this.addr;
			if (!i2c.send_cmd(8)) throw new exMax5841("I2C Addressing of Max5841 address "+this.addr.ToString("X2")+" Failed");
			i2c.Data = cmd;
			if (!i2c.send_cmd(0)) throw new exMax5841("I2C Write to Max5841 address "+this.addr.ToString("X2")+" Failed"); 
			i2c.Data = (byte)(this.addr | 1);
			if (!i2c.send_cmd(0)) throw new exMax5841("I2C Write to Max5841 address "+this.addr.ToString("X2")+" Failed");
			i2c.send_cmd(3); // write on the ACK clock
			// Only the low four bits of the first byte count; e.g. bytes 0x3A then 0x5C give
			// 0x0A5C.
			UInt16 tmp = (UInt16)((i2c.Data & 0x0F)<<8);
			i2c.send_cmd(7);
			tmp |= (UInt16)(i2c.Data & 0xFF);
			return tmp;
		}

		/// <summary>
		/// Returns the value cached by the last SetDAC without bus traffic, after the same channel
		/// and state checks that ReadDAC makes.
		/// </summary>
		public UInt16 ReadPhantom(byte chan)
		{
			if (chan > 3) throw new exInvalidChannel(chan);
			if (State[chan] == eDACState.PoweredDown) throw new exDACPoweredDown();
			if (State[chan] == eDACState.Uninitlized) throw new exDACUninitlized();
			return Value[chan];
		}

		public UInt16 this[byte index]
		{
			get { return ReadPhantom(index); }
			set { SetDAC(index, value); }
		}

		public void WaitForSettle()
		{
			// TimeSpan counts 100 ns ticks, so 10 ticks per unit makes _SettleTime microseconds;
			// 50000 sleeps 50 ms.
			TimeSpan t = new TimeSpan(10*_SettleTime);
			Thread.Sleep(t);
			_SettleTime = 0;
		}

		#endregion
	}
}
