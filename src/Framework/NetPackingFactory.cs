/*
 * Maps "json" or "text" to a packing; other names yield null.
 */
namespace Framework
{
	public class NetPackingFactory
	{
		public static NetPacking Create(string name)
		{
			switch(name){
			case "json":
				return new NetPackingJson();
			case "text":
				return new NetPackingText();
			}
			return null;
		}
	}
}
