/*
 * Base message that sends itself by packing through GetNetPacking; the base returns null, so
 * subclasses override it.
 */
namespace Framework
{
	public class NetPackage
	{
		public virtual NetPacking GetNetPacking()
		{
			return null;
		}

		public virtual void Handle()
		{
			// empty, do your own handling
		}

		public virtual void Send()
		{
			App.Net.Send(Pack());
		}

		public virtual byte[] Pack()
		{
			return GetNetPacking().Pack(this);
		}
	}
}
