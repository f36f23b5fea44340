// Stand-in for SnmpSharpNet.SnmpInvalidPduTypeException: a packet holds a PDU of the wrong type.
using System;

namespace SnmpSharpNet
{
	public class SnmpInvalidPduTypeException : Exception
	{
		public SnmpInvalidPduTypeException(string message)
			: base(message)
		{
		}
	}
}
