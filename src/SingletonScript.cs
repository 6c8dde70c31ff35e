/*
 * Gives each subclass T one static instance, set from the first instance whose Init runs; later
 * instances do not replace it, because the setter only assigns while _instance is null.
 */
using Framework;

public class SingletonScript<T> : BaseScript where T : SingletonScript<T>
{
    protected static T _instance;

    public SingletonScript()
    {

    }

    public static T Instance
    {
        get
        {
            return _instance;
        }
        set
        {
            if(_instance == null)
            {
                _instance = value;
            }
        }
    }

    protected override void Init()
    {
        base.Init();
        SingletonScript<T>.Instance = (T)this;
    }

}
