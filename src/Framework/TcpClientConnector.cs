/*
 * Opens an asynchronous TCP connection in stages. Connect starts a DNS lookup, and its callback
 * starts the connect. OnConnectComplete opens the stream, starts the first read and marks the
 * status Connected. Each read callback raises onData and then starts the next read. Every failure
 * ends in Close, which passes the reason to onClose. The status field is what all these steps
 * share to tell which stage is current.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;


namespace Framework
{
    public class TcpClientConnector : NetConnector
    {
        /// <summary>
        /// Each instance sizes its buffer from this value when it is created, so a later change
        /// affects only connectors created afterward.
        /// </summary>
        public static int READ_BUF_LEN = 1024;

        protected TcpClient tcpClient;
        protected NetworkStream networkStream;
        byte[] readBuffer = new byte[READ_BUF_LEN];

        public override event OnConnect onConnect;
        public override event OnClose onClose;
        public override event OnData onData;

        public override bool Connect()
        {
            // Only a closed connector starts a new attempt. While connecting or connected, the
            // call does nothing but still returns true.
            if (status == Status.Closed)
            {
                status = Status.Connecting;
                Dns.BeginGetHostAddresses(remoteHost, new AsyncCallback(OnDnsGetHostAddressesComplete), null);
            }
            return true;
        }

        public override void Close(string err = "")
        {
            // Setting the status first makes repeat calls no-ops, so onClose fires once for each
            // connection.
            if (status != Status.Closed)
            {
                status = Status.Closed;
                if (networkStream != null) { networkStream.Close(); }
                if (tcpClient != null) { tcpClient.Close(); }
                if (onClose != null) { onClose(err); }
            }
        }

        public override bool Send(byte[] bytes, int len)
        {
            if (status == Status.Connected)
            {
                // True means the write was queued, not finished. A failed write shows up later in
                // OnSendCallBack, which closes the connection.
                networkStream.BeginWrite(bytes, 0, len, new AsyncCallback(OnSendCallBack), tcpClient);
                return true;
            }
            return false;
        }
      


        protected void OnDnsGetHostAddressesComplete(IAsyncResult result)
        {
            try
            {                
                IPAddress[] address = Dns.EndGetHostAddresses(result);
                tcpClient = new TcpClient();
                // All resolved addresses are passed on, so the connect can try each of them.
                tcpClient.BeginConnect(address, remotePort, new AsyncCallback(OnConnectComplete), tcpClient);
            }
            catch (Exception e)
            {
                Close("Get host address error: " + e.Message);
            }
        }



        protected void OnConnectComplete(IAsyncResult result)
        {
            try
            {
                tcpClient.EndConnect(result);
                networkStream = tcpClient.GetStream();
                // Reading starts before the status becomes Connected and before onConnect is
                // raised.
                networkStream.BeginRead(readBuffer, 0, readBuffer.Length, new AsyncCallback(OnReadCallBack), readBuffer);
                status = Status.Connected;
                if (onConnect != null) { onConnect(); }
            }
            catch (Exception e)
            {
                Close("Connect error: " + e.Message);
            }
        }

        protected void OnReadCallBack(IAsyncResult result)
        {
            int len = 0;
            try { len = networkStream.EndRead(result); }
            catch (Exception e) { Close("Read error: " + e.Message); return; }
            // A read of zero bytes means the remote side closed the stream.
            if (len <= 0)
            {
                Close("Connection is closed by server.");
                return;
            }
            // The data is copied because the next read reuses readBuffer. For example, a 300-byte
            // read yields a 300-byte array.
            byte[]bytes = new byte[len];
            Buffer.BlockCopy(readBuffer, 0, bytes, 0, len);
            if (onData != null) { onData(bytes); }
            // The next read starts only after onData returns, so only one read is outstanding at a
            // time.
            networkStream.BeginRead(readBuffer, 0, readBuffer.Length, new AsyncCallback(OnReadCallBack), readBuffer);
        }

        protected void OnSendCallBack(IAsyncResult result)
        {
            try
            {                
                networkStream.EndWrite(result);
            }
            catch (Exception e)
            {
                Close("Send error: " + e.Message);
            }
        }

    }
}
