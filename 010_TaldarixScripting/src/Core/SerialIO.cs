/*
 * Creates unopened serial ports preset to 115200 baud, 8 data bits, no parity and one stop bit,
 * and lists the port names.
 */
using System.IO.Ports;

namespace Taldarix.Scripting.Core
{
	public class SerialIO
	{
		public SerialPort GetPort(string portName)
		{
			ScriptExecutor.ThrowIfAborted();
			return new SerialPort(portName)
			{
				BaudRate = 115200,
				DataBits = 8,
				Parity = Parity.None,
				StopBits = StopBits.One
			};
		}

		public string[] GetPortNames()
		{
			ScriptExecutor.ThrowIfAborted();
			return SerialPort.GetPortNames();
		}
	}
}
