/*
 * Shows short floating text messages. ShowTip stores the text in static sTip, registers the tip
 * prefab with the pool once, takes an instance from the pool under the level's container and shows
 * it. OnShow copies sTip into the label, so the text must be set before the window is shown. It
 * then sizes the label and plays a rise-and-fade sequence that destroys the object at the end.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Framework
{
	public class UITip : UIWindow {

        private static int instanceCount = 0;

        public static string sTip=string.Empty;

        public static void ShowTip(string s, UIShowLevel level = UIShowLevel.Framework)
        {
            sTip = s;

            Setup();

            instanceCount++;

            UIContainer container = App.UI.GetContainer(level);

            GameObject go = Common.PoolCreate("UITip");
            // false keeps local layout values instead of the world position, so the tip is placed
            // relative to the container.
            go.transform.SetParent(container.transform, false);

            UITip tip = go.GetComponent<UITip>();
            App.UI.Show(tip);
        }

        public static void ShowTip(int i, UIShowLevel level = UIShowLevel.Framework)
        {
            ShowTip(Common.String(i), level);
        }

        public static void ShowTip2(string s, UIShowLevel level = UIShowLevel.Framework)
        {
            ShowTip(s, level);
        }

        public static void ShowTip2(int i, UIShowLevel level = UIShowLevel.Framework)
        {
            ShowTip(Common.String(i), level);
        }

        static bool setup=false;

        public static void Setup()
        {
            if (!setup)
            {
                GameObject prefab = App.UI.GetPrefab("UITip");
                Common.PoolRegister("UITip", prefab);
                setup = true;
            }
        }
		
		public Text text;
		string tip;

		/// <summary>
		/// Sequence, about 3 s in total: rise 100 for 1 s while fading in, rise 100 for 1 s, then
		/// rise 100 for 1 s while fading out, and destroy at the end. Unscaled time keeps it
		/// running while the game is paused.
		/// </summary>
		public override void OnShow()
		{
			tip = sTip;
            text.text = tip;

            Image image = GetComponent<Image>();
            RectTransform rt = image.transform as RectTransform;

            // The label is 50 units wider than its text's preferred width and as tall as the
            // background image's rect.
            text.GetComponent<RectTransform>().sizeDelta = new Vector2(text.preferredWidth + 50F, rt.sizeDelta.y);

            Sequence seq = DOTween.Sequence();

            Transform tt = transform;
            // Each tip starts at the container's local origin, so the absolute Y targets 100, 200
            // and 300 give the 100-unit steps.
            tt.localPosition = Vector3.zero;
            seq.Append(tt.DOLocalMoveY(100F, 1F));

            // Alpha is set to 0 first so CrossFadeAlpha fades in from invisible.
            text.GetComponent<CanvasRenderer>().SetAlpha(0F);
            text.CrossFadeAlpha(1F, 1F, true);
            image.GetComponent<CanvasRenderer>().SetAlpha(0F);
            image.CrossFadeAlpha(1F, 1F, true);
            var t = tt.DOLocalMoveY(200F, 1F);
            seq.Append(t);
            t.OnComplete(() =>
            {
                text.CrossFadeAlpha(0F, 1F, true);
                image.CrossFadeAlpha(0F, 1F, true);
            });

            t = transform.DOLocalMoveY(300F, 1F);
            seq.Append(t);

            seq.SetUpdate(true);
            t.OnComplete(() =>
            {
                Destroy(gameObject);
            });
		}
	}
}
