/*
 * Frames messages as UTF-8 text ending in CRLF. Pack appends the terminator; Unpack adds incoming
 * bytes to a buffer kept across calls, cuts every complete line, parses each in order and leaves
 * any partial tail for the next chunk. Parse emits each line's text as a message.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Framework
{
	public class NetPackingText : NetPacking
	{
		private static NetPackingText instance;
		private static List<byte> byteList;
		private BufferBuilder buffer = new BufferBuilder();
		private static string eof = "\r\n";
		private static byte[] lineFeed = Encoding.UTF8.GetBytes(eof);

		public static NetPackingText Instance
		{
			get {
				if (instance == null) {
					instance = new NetPackingText();
				}
				return instance;
			}
		}

		private static List<byte> ByteList {
			get {
				return null == byteList ? new List<byte>() : byteList;
			}
		}

		public override byte[] Pack (object data)
		{
			string str = data.ToString();
			byte[] bytes = Common.String2Bytes(str);
			
			byte[] encodedBytes = Encode(bytes);
			
			// combine package
			List<byte> list = NetPackingText.ByteList;
			list.Clear();
			list.AddRange(encodedBytes);
			list.AddRange(lineFeed);
			
			return list.ToArray();
		}

		public override byte[][] Unpack (byte[] data)
		{
			// The buffer persists, so a line split across network reads is joined here.
			buffer.Push(data);
			
			int i = 0;
			byte[] package;
			List<byte[]> list = null;
			while(true){
				i = buffer.IndexOf(lineFeed);
				if(i < 0){
					// no more complete packages
					break;
				} else {
					// A CRLF at the front, as from a blank line, is dropped without yielding a
					// package.
					if(i == 0){
						// skip empty package
						buffer.Shift(lineFeed.Length);
						continue;
					}
					// shift bytes and save complete message package
					package = buffer.Shift(i);
					buffer.Shift(lineFeed.Length);
					// read all complete messages then parse
					if(list == null){
						list = new List<byte[]>();
					}
					list.Add(package);
				}
			}
			
			// Null means no complete line arrived yet.
			if(list == null){
				return null;
			}

			var pkgs = list.ToArray();
			if(pkgs != null){
				for(i = 0; i < pkgs.Length; ++i){
					Parse(pkgs[i]);
				}
			}

			return pkgs;
		}

		protected virtual void Parse(byte[] data)
		{
			EmitMsg(Encoding.UTF8.GetString(data));
		}
	}
}
