/*
 * A place holding its name and its roles. The roles are saved as an array of nested role objects,
 * rebuilt on load, and handed to RoleSystem at Init.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework;

public class Place : BaseObject
{
	public string name;
	public List<Role> roles = new List<Role>();
	
	public override string Serialize(JsonObject d = null)
	{
		var useRet = false;
		if (d == null)
		{
			d = new JsonObject();
			useRet = true;
		}

		base.Serialize(d);
		var rs = new JsonArray();
		d["roles"] = rs;
		foreach (var role in roles)
		{
			var jo = new JsonObject();
			role.Serialize(jo);
			rs.Add(jo);
		}

		if (useRet)
			return d.ToString();
		return string.Empty;
	}

	public override void Deserialize(string s, JsonObject d = null)
	{
		if (d == null)
		{
			d = JSON.DeserializeObject<JsonObject>(s);
		}
		// Appends a new Role for each saved entry without clearing roles first, and expects a
		// "roles" array to be present.
		var rs = (JsonArray)d["roles"];
		foreach (var o in rs)
		{
			var jo = (JsonObject)o;
			var r = new Role();
			r.Deserialize(string.Empty, jo);
			roles.Add(r);
		}
		base.Deserialize(s, d);
	}

	public override void Init()
	{
		base.Init();

		// Caches Name in the public name field once Init has run.
		this.name = this.Name;
		RoleSystem.active.GetRoles(this, roles);
	}
}
