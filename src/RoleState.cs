/*
 * Models a timed status effect on a role. Each round, UpdateRound applies the configured property
 * changes and logs them, runs a one-off setup on the first round, and counts rounds. After the
 * round count given by param4, the effect removes itself from the role and applies its expiry
 * effect. Subtype 0 is poison and sets health to zero when it expires. Subtype 1 is tied to a
 * related role and adds a random power bonus. Subtype 2 applies a one-off property change and
 * reverses it when the effect expires. The round count and power bonus are serialized, so a
 * restored effect keeps its progress.
 */
using Framework;
using System;

public class RoleState : Thing
{
    #region Virtual
    public RoleState()
    {
    }

    /// <summary>
    /// Number of rounds before the effect expires; zero or less means it never expires on its own.
    /// </summary>
    public int Life { get { return Data["param4"].AsInt(); } }
    public bool IsPoison { get { return SubType == 0; } }

    /// <summary>
    /// For subtype 1, the description is formatted with the name of the related role whose id is
    /// stored in param1.
    /// </summary>
    public override string Desc
    {
        get
        {
            string desc = base.Desc;
            if (SubType == 1 && !string.IsNullOrEmpty(param1))
            {
                var relation = App.Config.GetJson("role", param1);
                desc = desc.F(relation.Name());
            }
            return desc;
        }
    }

    public override string Icon
    {
        get
        {
            string icon = base.Icon;
            if (SubType == 1 && !string.IsNullOrEmpty(param1))
            {
                var relation = App.Config.GetJson("role", param1);
                icon = relation["icon"].AsString();
            }
            return icon;
        }
    }

    /// <summary>
    /// Adds the bonus that subtype 1 computes on its first round; it stays zero for the other
    /// subtypes.
    /// </summary>
    public override int UpdatePower()
    {
        return base.UpdatePower() + power;
    }

    /// <summary>
    /// Called once per round. Effects guarded by round == 0 run only on the first call, because
    /// round is incremented after the switch.
    /// </summary>
    public override void UpdateRound()
    {
        switch (SubType)
        {
            case 0: // 毒
                ChangeProp(2082, 2084);
                break;
            case 1: // 亲密
                ChangeProp(3012, 2084);
                // The bonus is relationPower times a random rate between half the maximum and the
                // maximum. Example: relationPower 100 and Lover gives a rate in 0.2 to 0.4, so
                // power is 20 to 40. An unlisted relation type leaves the rate at 0, so power is
                // 0.
                if (round == 0 && !string.IsNullOrEmpty(param1))
                {
                    var relation = App.Config.GetJson("role", param1);
                    var relationPower = relation["power"].AsInt();
                    var type = (RoleFeel.SpeicialRelationType)param2.AsInt();
                    var rate = 0f;
                    switch (type)
                    {
                        case RoleFeel.SpeicialRelationType.Master: rate = 0.3f; break;
                        case RoleFeel.SpeicialRelationType.Lover: rate = 0.4f; break;
                        case RoleFeel.SpeicialRelationType.Relative: rate = 0.5f; break;
                    }
                    rate = UnityEngine.Random.Range(rate / 2, rate);
                    power = (int)(relationPower * rate);
                    role.AddPower(0);
                }
                break;
            case 2: // 改变属性
                ChangeProp(3012, 2084);
                if (round == 0)
                {
                    var prop = string.Empty;
                    // The prop field of param6 is applied once. The applied value and property
                    // name are then stored in the fields param1 and param2, so the expiry branch
                    // can subtract exactly that amount.
                    var v = ChangeOneProp(Data["param6"].AsString(), ref prop);
                    param1 = v.AsString();
                    param2 = prop;
                    var msg = 3021.F(Name, role.Name, Role.GetPropName(prop), v < 0 ? v.ToString() : "+" + v);
                    // A param5 of 0 logs the change as good and 1 logs it as bad; the expiry
                    // branch logs the reversal with the opposite polarity.
                    if (Data["param5"].AsInt() == 0)
                        EventLog.Good(msg, 2083.S());
                    else
                        EventLog.Bad(msg, 2083.S());
                }
                break;
        }
        ++round;
        // 时间到
        if (Life > 0 && round >= Life)
        {
            // The effect is removed from the role before its expiry effect is applied.
            role.RemoveThing(id);
            switch (SubType)
            {
                case 0: // 毒
                    role.Health -= role.Health;
                    EventLog.Bad(2085.F(Name, round), 2083.S());
                    break;
                case 2: // 改变属性
                    {
                        int v = -param1.AsInt();
                        var prop = param2;
                        role.AddProp(prop, v, false);
                        var msg = 3022.F(Name, role.Name, Role.GetPropName(prop), v < 0 ? v.ToString() : "+" + v);
                        if (Data["param5"].AsInt() == 0)
                            EventLog.Bad(msg, 2083.S());
                        else
                            EventLog.Good(msg, 2083.S());
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Parses "prop;value[;show]", passes it to role.AddProp and returns what AddProp returns. An
    /// empty string or "0" yields 0 and leaves prop unchanged.
    /// </summary>
    int ChangeOneProp(string p, ref string prop)
    {
        int value = 0;
        if (p.Length > 0 && p != "0")
        {
            // food-x;index;show @ 同 注释
            var arr = p.Split(';');
            prop = arr[0];
            int v = arr[1].AsInt();
            bool show = arr.Length > 2 && arr[2].AsInt() == 1;
            value = role.AddProp(prop, v, show);
        }
        return value;
    }

    /// <summary>
    /// Applies the config fields param1 to param3 (not the param1 field) and merges every nonzero
    /// change into one log line. The content1 format opens the line. Each later part drops the last
    /// character of the line so far and appends a content2 part.
    /// </summary>
    void ChangeProp(int content1, int content2 = 2084, int title = 2083)
    {
        string msg = string.Empty;
        int total = int.MaxValue;
        for (int i = 1; i <= 3; ++i)
        {
            string p = Data["param" + i].AsString(); // food-x;index;show @ 同 注释
            string pname = string.Empty;
            int v = ChangeOneProp(p, ref pname);
            if (v != 0)
            {
                // Only the first nonzero change decides the sign. Example: +5 then -3 gives total
                // 5, so the line is logged as good, unless param5 is 1, which flips it to -5 and
                // logs it as bad.
                if (total == int.MaxValue)
                    total = v;
                if (msg.Length == 0)
                    msg = content1.F(Name, Role.GetPropName(pname), v < 0 ? v.ToString() : "+" + v);
                else
                {
                    msg = msg.Substring(0, msg.Length - 1);
                    msg += content2.F(Role.GetPropName(pname), v < 0 ? v.ToString() : "+" + v);
                }
            }
        }
        if (msg.Length > 0)
        {
            if (Data["param5"].AsInt() == 1)
                total *= -1;
            if (total >= 0)
                EventLog.Good(msg, title.S());
            else
                EventLog.Bad(msg, title.S());
        }
    }

    protected override void OnRoleSet()
    {
        // Runs the first round as soon as the effect is attached. A restored effect with a nonzero
        // round skips it.
        if (round == 0) UpdateRound();
    }

    /// <summary>
    /// With no object passed in, it creates one and returns the JSON text. When nested, it writes
    /// into the caller's object and returns an empty string.
    /// </summary>
    public override string Serialize(JsonObject d = null)
    {
        bool top = false;
        if (d == null)
        {
            d = new JsonObject();
            top = true;
        }
        base.Serialize(d);
        d["round"] = round;
        d["power"] = power;

        if (top) return d.ToString();
        else return string.Empty;
    }

    /// <summary>
    /// The effect's own fields are read first; then the same object is handed to the base class.
    /// </summary>
    public override void Deserialize(string s, JsonObject d = null)
    {
        if (d == null)
        {
            d = JSON.DeserializeObject<JsonObject>(s);
        }
        round = d["round"].AsInt();
        power = d["power"].AsInt();
        base.Deserialize(s, d);
    }

    int round = 0, power = 0;
    #endregion

}
