namespace Framework
{
	// json format package, the protocol should defines the package msg id (sid)
	public class PJson : NetPackage
	{
		/// <summary>
		/// Filled from the static field "sid" of the concrete class, so that field must keep that
		/// exact name.
		/// </summary>
		public string _id;				// protocol id, used for package handling manage

		public PJson()
		{
			// set id from the class's 'sid' field, the field should be kept from obfuscation
			_id = (string)ReflectionUtility.GetFieldValue(GetType(), "sid", null);
		}

		public override NetPacking GetNetPacking()
		{
			return NetPackingJson.Instance;
		}
	}
	

	public class PJsonRet : PJson
	{
		/// <summary>
		/// Filled by JsonUtility from the JSON fields with these exact names.
		/// </summary>
		public int errno;
		public string errmsg;

		public PJsonRet()
		{
		}
	}
}
