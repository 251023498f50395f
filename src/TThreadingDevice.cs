using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace WELNOLIO
{
	/// <summary>
	/// The controller link: the serial port of Protocol, a background thread that runs Command over
	/// Requests into Results, and direct calls (e*) on the caller's thread. Every exchange holds one
	/// lock, so direct calls never interleave with the thread's packets. Protocol.Com keeps
	/// SerialPort's 9600 baud 8N1 and gets the timeouts below; the caller sets its PortName (from
	/// PortName) and opens it, and Protocol.deviceSerial follows Com.IsOpen at every exchange.
	/// </summary>
	internal class TThreadingDevice
	{
		public enum commands { NONE, READ_VERSION, READ_EEPROM, READ_VARIABLES, WRITE_EEPROM, STOPPED, IDLE };

		/// <summary>
		/// Variable 511 (TProtocol.GetVersion) is the version, 510 the version class and 509 the
		/// software revision (VAR_SOFTWARE_REVISION of Form1).
		/// </summary>
		private const int VAR_VERSION_CLASS = 510;
		private const int VAR_SOFTWARE_REVISION = 509;

		private readonly TProtocol protocol = new TProtocol();
		private readonly object sync = new object();	// command state
		private readonly object link = new object();	// one exchange on the port
		private commands command = commands.NONE;
		private bool busy;
		private volatile bool abort;
		private bool online;

		public TThreadingDevice()
		{
			protocol.Com.ReadTimeout = 100;	// a silent device fails each try after this
			protocol.Com.WriteTimeout = 500;
			Thread thread = new Thread(Run);
			thread.IsBackground = true;
			thread.Name = "TThreadingDevice";
			thread.Start();
		}

		public TProtocol Protocol { get { return protocol; } }
		public string PortName = "COM1";
		public bool ComAutoDetect;
		public bool ComAutoScan;
		/// <summary>
		/// WRITE_EEPROM and eWriteEEPROM read every written word back and compare it.
		/// </summary>
		public bool DoubleCheckParameters;
		public List<int> Requests = new List<int>();
		public List<int> Results = new List<int>();
		/// <summary>
		/// 0 success, 1 the device did not answer (read timeout, port closed or gone), 2 any other
		/// error; LastException holds the last error (a later success keeps it: Form1 reports it after
		/// LockingMessage, whose own reads succeed).
		/// </summary>
		public int ReturnStatus { get; private set; }
		public Exception LastException { get; private set; }
		public int Progress { get; private set; }
		public int version { get; private set; }
		public int versionClass { get; private set; }
		public int revision { get; private set; }
		/// <summary>
		/// Ends a running command after its current exchange (ReturnStatus 2); cleared when the
		/// next command is set.
		/// </summary>
		public bool Abort { get { return abort; } set { abort = value; } }
		/// <summary>
		/// True after a READ_VERSION that answered, false after any exchange the device did not
		/// answer, while the port is closed, and after Form1 went off line.
		/// </summary>
		public bool Online { get { return online && protocol.Com.IsOpen; } set { online = value; } }
		public bool Busy { get { lock (sync) return busy; } }

		/// <summary>
		/// Setting a command other than NONE or STOPPED starts it on the thread; it is Busy until it
		/// ends, and ending leaves STOPPED. While no command runs, reads give STOPPED and NONE by
		/// turns, so both ways Form1 waits end: WaitUntilFinished waits for STOPPED and timer1_Tick
		/// for NONE, one read later.
		/// </summary>
		public commands Command
		{
			get
			{
				lock (sync)
				{
					commands c = command;
					if (c == commands.NONE) command = commands.STOPPED;
					else if (c == commands.STOPPED) command = commands.NONE;
					return c;
				}
			}
			set
			{
				lock (sync)
				{
					command = value;
					if (value == commands.NONE || value == commands.STOPPED) return;
					abort = false;
					busy = true;
					Monitor.PulseAll(sync);
				}
			}
		}

		public void WaitUntilFree()
		{
			lock (sync)
				while (busy) Monitor.Wait(sync);
		}

		public List<string> PortNames
		{
			get
			{
				List<string> names = new List<string>(SerialPort.GetPortNames());
				names.Sort(StringComparer.Ordinal);
				return names;
			}
		}

		public bool PortNamesChanged(List<string> old)
		{
			return old == null || !old.SequenceEqual(PortNames);
		}

		/// <summary>
		/// The name after PortName in PortNames, wrapping; the first when PortName is not listed.
		/// </summary>
		public void SetNextCommPort()
		{
			List<string> names = PortNames;
			if (names.Count > 0) PortName = names[(names.IndexOf(PortName) + 1) % names.Count];
		}

		public void Close()
		{
			Abort = true;
			WaitUntilFree();
			lock (link)
			{
				if (protocol.Com.IsOpen) protocol.Com.Close();
				protocol.deviceSerial = false;
			}
			online = false;
		}

		public uint eReadVariable(int address)
		{
			return Direct(() => protocol.GetVariable(address));
		}

		public uint eReadEEPROM(int address)
		{
			return Direct(() => protocol.ReadEEPROM(address));
		}

		public void eWriteVariable(int address, uint value)
		{
			Direct(() => { protocol.SetVariable(address, value); return 0; });
		}

		public void eWriteVariableSlow(int address, uint value)
		{
			Direct(() => { protocol.SetVariableSlow(address, value); return 0; });
		}

		public void eWriteVariableNoAck(int address, uint value)
		{
			Direct(() => { protocol.SetVariableNoAck(address, value); return 0; });
		}

		public void eWriteEEPROM(int address, uint value)
		{
			Direct(() => WriteWord(address, value));
		}

		private uint Direct(Func<uint> exchange)
		{
			try
			{
				uint data = Exchange(exchange);
				SetStatus(null);
				return data;
			}
			catch (Exception e)
			{
				SetStatus(e);
				throw;
			}
		}

		private uint Exchange(Func<uint> exchange)
		{
			lock (link)
			{
				protocol.deviceSerial = protocol.Com.IsOpen;
				if (!protocol.deviceSerial) throw new InvalidOperationException("Port " + protocol.Com.PortName + " is not open");
				return exchange();
			}
		}

		private void SetStatus(Exception e)
		{
			if (e != null) LastException = e;
			if (e == null) ReturnStatus = 0;
			else if (e is TimeoutException || e is IOException || !protocol.Com.IsOpen) ReturnStatus = 1;
			else ReturnStatus = 2;
			if (ReturnStatus == 1) online = false;
		}

		private uint WriteWord(int address, uint value)
		{
			value &= 0xFFFF;
			if (DoubleCheckParameters)
			{
				if (protocol.WriteEEPROMCheck(address, value) != value)
					throw new Exception("EEPROM read back differs at " + address);
			}
			else if (protocol.WriteEEPROMWord(address, value) == 0)
				throw new Exception("EEPROM write error at " + address);
			return value;
		}

		private void Run()
		{
			while (true)
			{
				commands c;
				int[] requests;
				lock (sync)
				{
					while (!busy) Monitor.Wait(sync);
					c = command;
					requests = Requests.ToArray();
				}
				Exception error = null;
				Results.Clear();
				Progress = 0;
				try
				{
					Execute(c, requests);
				}
				catch (Exception e)
				{
					error = e;
				}
				lock (sync)
				{
					SetStatus(error);
					command = commands.STOPPED;
					busy = false;
					Monitor.PulseAll(sync);
				}
			}
		}

		private void Execute(commands c, int[] requests)
		{
			switch (c)
			{
				case commands.READ_VERSION:
					int v = (int)Exchange(() => protocol.GetVersion());
					int vc = (int)Exchange(() => protocol.GetVariable(VAR_VERSION_CLASS));
					revision = (int)Exchange(() => protocol.GetVariable(VAR_SOFTWARE_REVISION));
					version = v;
					versionClass = vc;
					Results.Add(v);
					Results.Add(vc);
					online = true;
					break;
				case commands.READ_EEPROM:
				case commands.READ_VARIABLES:
					foreach (int address in requests)
					{
						CheckAbort();
						if (c == commands.READ_EEPROM) Results.Add((int)Exchange(() => protocol.ReadEEPROM(address)));
						else Results.Add((int)Exchange(() => protocol.GetVariable(address)));
						Progress++;
					}
					break;
				case commands.WRITE_EEPROM:
					for (int i = 0; i + 1 < requests.Length; i += 2)
					{
						CheckAbort();
						Exchange(() => WriteWord(requests[i], (uint)requests[i + 1]));
						Progress++;
					}
					break;
				case commands.IDLE:
					// After the external programmer: drop what it left in the input buffer.
					lock (link)
						if (protocol.Com.IsOpen) protocol.Com.DiscardInBuffer();
					break;
			}
		}

		private void CheckAbort()
		{
			if (abort) throw new OperationCanceledException("Aborted");
		}
	}
}
