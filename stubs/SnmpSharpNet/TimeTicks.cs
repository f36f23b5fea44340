// Stand-in for SnmpSharpNet.TimeTicks: hundredths of a second (called member: Value).
namespace SnmpSharpNet
{
	public class TimeTicks : AsnType
	{
		public uint Value { get; set; }

		internal override byte[] Encode()
		{
			return Ber.Unsigned(Ber.TimeTicks, Value);
		}
	}
}
