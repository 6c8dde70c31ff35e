/*
 * Maps "socket" or "tcpclient" to a connector; any other name yields null.
 */
namespace Framework
{
	public class NetConnectorFactory
	{
		public static NetConnector Create(string name)
		{
			switch(name){
			case "socket":
				return new SocketConnector();
			case "tcpclient":
				return new TcpClientConnector();
			}
			return null;
		}
	}
}
