using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;

namespace Framework
{
	/// <summary>
	/// Loads every table listed in __index.json under StreamingAssets at startup and serves rows by
	/// table and id.
	/// </summary>
	public class ConfigSystem : SystemBase
	{
		public string configPath = "Config/";
		public string encodeAlg = "aes-256-cbc";
		public string encodePwd = "ENCODE_PASSWORD";
		public bool encoded = false;

		Dictionary<string, JsonObject> jsonNodes = new Dictionary<string, JsonObject>();
		/// <summary>
		/// Shared result slot for ParseJson. It must be read right after each yield, before the
		/// next parse overwrites it.
		/// </summary>
		object tempData;		// 异步返回后的临时数据，例json数据的返回
		BaseCrypt crypt;

		public override IEnumerator Prepare()
		{
			crypt = CreateCrypt();

			string dir = Application.streamingAssetsPath + "/" + configPath;

			// parse '__index.json'
			yield return ParseJson(dir + "__index.json");
			// __index.json must be a JSON array of table names. Each name N is loaded from N.json
			// and stored under N.
			JsonArray index = (JsonArray)tempData;
			for (int i = 0; i < index.Count; ++i) {
				yield return ParseJson(dir + index[i] + ".json");
				jsonNodes[(string)index[i]] = (JsonObject)tempData;
			}

			// prepare finished
			base.Prepare();
		}

		///
		/// 加解密方法
		///

		// 创建加解密对象
		// @ret: 加解密器
		public BaseCrypt CreateCrypt()
		{
			byte[] pwd = Common.String2Bytes(encodePwd);

			// make key, iv
			byte[] key = CryptoUtility.SHA256(pwd);
			byte[] iv = CryptoUtility.MD5(pwd);

			return CryptoUtility.CreateCrypt(encodeAlg, key, iv);
		}

		public byte[] Encrypt(byte[] d)
		{
			// When encoded is false both directions pass the bytes through unchanged.
			return !encoded ? d : crypt.Encrypt(d);
		}

		public byte[] Decrypt(byte[] d)
		{
			return !encoded ? d : crypt.Decrypt(d);
		}

		// The encrypted bytes travel as base64 text, so no byte is lost to text decoding.
		public string EncryptString(string s)
		{
			return CryptoUtility.ToBase64(Encrypt(Common.String2Bytes(s)));
		}

		public string DecryptString(string s)
		{
			return Common.Bytes2String(Decrypt(CryptoUtility.FromBase64(s)));
		}

		// @returns
		// s != null,  path != null: 加密字符串后保存到文件
		// s != null,  path == null: 加密字符串返回
		// s == null,  path != null: 从文件读取，加密后返回
		// s == null,  path == null: 错误，加密字节为null
		public byte[] EncryptFile(string s, string path = "")
		{
			byte[] d = null;
			
			// with string
			if (s != null && s.Length > 0) {
				d = Common.String2Bytes(s);
			} else {
				d = FileUtility.FileAllBytes(path);
			}
			
			d = Encrypt(d);
			
			// save file
			if (path != null && path.Length > 0) {
				FileUtility.FileAllBytes(path, d);
			}
			
			return d;
		}

		// @returns 解密后字符串
		public string DecryptFile(byte[] d, string path = "")
		{
			// 字节数组没有传入就读取文件
			if (d == null || d.Length == 0) {
				d = FileUtility.FileAllBytes(path);
			}
			
			d = Decrypt(d);
			
			return Common.Bytes2String(d);
		}

		///
		/// json读取方法
		///

		public JsonObject GetJson(string name, int id)
		{
			// For example, id 101 looks up row "101".
			return GetJson(name, id.ToString());
		}

		// id number will convert to string
		// id == null, return the whole table
		public JsonObject GetJson(string name, string id = null)
		{
			if (jsonNodes.ContainsKey(name)) {

				JsonObject node = jsonNodes[name];
				if (id != null) {
					if (node.ContainsKey(id)) {
						JsonObject json = (JsonObject)node[id];
						if (json != null) {
							return json;
						}
					}
					Debug.LogError(string.Format("json data not found: {0}[{1}]", name, id));

					// A missing row or table logs an error and returns null. Callers must check
					// for null.
					return null;
				}

				return node;
			}

			Debug.LogError("json table not found: " + name);

			return null;
		}

		///
		/// private methods
		///

		IEnumerator ParseJson<T>(string file)
		{
			yield return App.Asset.LoadAsync(file);

			LoadWWW www = (LoadWWW)App.Asset.LoadedLoader;
			byte[] bytes = Decrypt(www.LoadedBytes);

			string str = Common.Bytes2String(bytes);
			tempData = JSON.DeserializeObject<T>(str);
		}

		IEnumerator ParseJson(string file)
		{
			yield return App.Asset.LoadAsync(file);

			LoadWWW www = (LoadWWW)App.Asset.LoadedLoader;
			byte[] bytes = Decrypt(www.LoadedBytes);

			string str = Common.Bytes2String(bytes);
			tempData = JSON.DeserializeObject(str);
		}
	}
}
