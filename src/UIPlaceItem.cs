using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;

/// <summary>
/// One place of the place table; `go` travels there, which starts the next round.
/// </summary>
public class UIPlaceItem : ListCtrlItem
{
    public TextCtrl name;

    public override void OnInit()
    {
        name.SetTextRaw(App.Config.GetJson("place", (string)data).Name());
    }

    public override void OnSelect(string name)
    {
        if (name == "go")
            (GameBase.active as GameSmall).NextRound((string)data);
    }
}
