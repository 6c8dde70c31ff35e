/*
 * Implements a NetConnector over a non-blocking TCP socket that is driven from Update on the main
 * thread. Connect resolves the host asynchronously; the DNS result is handed back to the main
 * thread through Loom, where the socket is created and a non-blocking connect starts. Each Update
 * then checks for connect completion, error or timeout, or, once connected, reads whatever has
 * arrived and raises onData with a fresh copy. Close clears all state and raises onClose just once
 * per connection; status and timeMark are shared with the base class.
 */
using UnityEngine;
using System;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Framework
{
    public class SocketConnector:NetConnector
    {
        public static int MAX_MSG_SIZE = 256 * 1024;
        /// <summary>
        /// Both kernel buffers and the receive array are twice the message limit, so reading can
        /// continue past MAX_MSG_SIZE before the array is compacted.
        /// </summary>
        public static int SEND_BUF_SIZE = 2 * MAX_MSG_SIZE;
        public static int RECV_BUF_SIZE = 2 * MAX_MSG_SIZE;
        public static int CONNECT_TIMEOUT = 10 * 1000;


        Socket s = null;                
        public override event OnConnect onConnect;
        public override event OnClose onClose;
        public override event OnData onData;

        /// <summary>
        /// Valid received bytes lie between bufferOffset and bufferLen in buffer.
        /// </summary>
        int bufferLen = 0;
        int bufferOffset = 0;
        byte[] buffer = new byte[RECV_BUF_SIZE];

        IPAddress[] ipAddress = null;

        //socket
        public bool Create( AddressFamily family = AddressFamily.InterNetwork, SocketType type = SocketType.Stream)
        {
            // A socket left over from an earlier attempt is closed before it is replaced.
            if (s != null) { s.Close(); }
            s = new Socket (family, type, ProtocolType.IP);
            s.SendBufferSize = SEND_BUF_SIZE;
            s.ReceiveBufferSize = RECV_BUF_SIZE;
            s.Blocking = false;        
            return true;
        }

        public override void Close(string err = "")
        {
            // The status check makes repeated calls harmless, so onClose fires only for the first
            // one.
            if (status != Status.Closed)
            {
                if (s != null) { s.Close(); s = null; };                
                status = Status.Closed;
                bufferLen = 0;
                bufferOffset = 0;
                if (onClose != null) { onClose(err); }
            }
        }


        public override bool Connect()
        {
            // Returns true without doing anything while already connecting or connected.
            if (status != Status.Closed) { return true; }
            status = Status.Connecting;
            UnityEngine.Debug.Log(string.Format("connecting {0}:{1}", remoteHost, remotePort));
            
            try
            {
                // The lookup runs off the main thread; a synchronous failure such as a bad host
                // string is caught below.
                Dns.BeginGetHostAddresses(remoteHost, new AsyncCallback(OnDnsGetHostAddresses), null);
            }
            catch (Exception e)
            {
                Close("Connect error: " + e.Message);
                return false;
            }
            return true;
        }

        public override bool Send(byte[] buffer, int len)
        {            
            if (!Connected) { return false; }
            // Passing -1 for len sends the whole array.
            if (len == -1) len = buffer.Length;
            int n = -1;
            try
            {
                n = s.Send(buffer, len, SocketFlags.None);
            }
            catch (SocketException e)
            {
                // A full send buffer closes the connection instead of queueing the data.
                if (e.NativeErrorCode.Equals((int)SocketError.WouldBlock))
                {
                    Close("Send error: socket send buffer is full.");
                    return false;
                }
                else
                {
                    Close("Send error: " + e.Message);
                    return false;
                }
            }
            catch (Exception e)
            {
                Close("Send error: " + e.Message);
                return false;

            }
            // The unsent remainder is not retried, so a partial send also closes the connection.
            if (n < len)
            {
                Close("Send error: socket send buffer has not enough space.");
                return false;
            }
            timeMark = DateTime.Now;
            return true;
        }

        public override void Update()
        {
            // While DNS is still pending the socket is null, so the connect timeout only counts
            // from the moment connect is issued.
            if (s == null) { return; }
            if (Connected)
            {
                if (s.Poll(0, SelectMode.SelectRead))
                {
                    int n = -1;
                    try
                    {                        
                        // New bytes are appended after bufferLen, with room limited to what is
                        // left in the array.
                        n = s.Receive(buffer, bufferLen, RECV_BUF_SIZE - bufferLen, SocketFlags.None);
                    }
                    catch (SocketException e)
                    {
                        // WouldBlock leaves n at -1, so nothing is handled this frame.
                        if (e.NativeErrorCode.Equals((int)SocketError.WouldBlock)) { }
                        else { Close("Update Receive error: " + e.Message); }
                    }
                    catch (Exception e)
                    {
                        Close("Update Receive error: " + e.Message);                        
                    }

                    if (n == 0) { Close("Update: connection is closed by server."); }
                    else if(n > 0)
                    {
                        bufferLen += n;
                        // Handle takes every unread byte and returns bufferLen, so remain is zero
                        // after each read.
                        int offset = Handle(this.buffer,bufferOffset,bufferLen - bufferOffset);
                        if (offset >= 0)
                        {
                            bufferOffset = offset;                            
                            int remain = bufferLen - bufferOffset;
                            if (remain == RECV_BUF_SIZE) { Close("Update: receive buffer is full."); }
                            else if (bufferLen > MAX_MSG_SIZE)
                            {
                                if (remain > 0)
                                {                                    
                                    Buffer.BlockCopy(buffer, bufferOffset, buffer, 0, remain);
                                    bufferLen = remain;
                                    bufferOffset = 0;
                                }
                                else
                                {
                                    bufferLen = 0;
                                    bufferOffset = 0;
                                }
                            }
                        }
                    }
                }
                base.Update();
            }
            else {
                // A non-blocking connect finishes when the socket turns writable; an error state
                // or 10000 ms since timeMark closes it instead.
                if (s.Poll(0, SelectMode.SelectError)) { Close("Update: connect failed with error."); }
                else if (s.Poll(0, SelectMode.SelectWrite)) { OnConnect(); }                
                else if ((DateTime.Now - timeMark).TotalMilliseconds >= CONNECT_TIMEOUT) { Close("Update: connect timeout."); }
            }

        }

        //线程
        void OnDnsGetHostAddresses(IAsyncResult result)
        {
            // Runs on a worker thread, so the result is stored here and all socket and status work
            // is queued for the main thread.
            try
            {
                ipAddress = Dns.EndGetHostAddresses(result);
                Loom.QueueOnMainThread(OnDnsGetHostAddressesMain);
            }
            catch (Exception e)
            {
                ipAddress = null;
                Loom.QueueOnMainThread(delegate() { Close("Connect error: DnsGetHostAddresses " + e.Message); });
            }
        }

        //主线程
        void OnDnsGetHostAddressesMain()
        {
            try
            {                
                if (ipAddress == null) { Close("Connect error: dns get host failed"); return; }
                // The socket family follows the first resolved address, while Connect is given the
                // whole list.
                if (!Create(ipAddress[0].AddressFamily)) { Close("Connect error: create socket failed."); return; }                                
                s.Connect(ipAddress, remotePort);
            }
            catch (SocketException e)
            {
                // For a non-blocking socket these codes mean the connect is still in progress;
                // timeMark starts the timeout and Update finishes the connect.
                if (e.SocketErrorCode == SocketError.WouldBlock || e.SocketErrorCode == SocketError.InProgress) { timeMark = DateTime.Now; return; }                
                Close("Connect error: " + e.Message); return;
            }
            catch (Exception e)
            {
                Close("Connect error: " + e.Message); return;
            }
            OnConnect();
        }

        private int Handle(byte[] buf, int offset, int count)
        {
            // The copy gives listeners bytes that stay unchanged after the receive array is
            // reused.
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(buf, offset, bytes, 0, count);
            OnData(bytes);
            return offset + count;
        }
        
        void OnConnect()
        {
            status = Status.Connected;
            // Resetting timeMark here also serves as the base for send-time tracking.
            timeMark = DateTime.Now;
            if (onConnect != null) { onConnect(); }            
        }

        void OnData(byte[] data)
        {
            if (onData != null) { onData(data); }           
        }



    }
}
