/*
 * Base for UI controls: it listens for the language-change event from Init until Remove and finds
 * its owning UIWindow by walking up the hierarchy. It also has static helpers that attach a
 * ContentSizeFitter or LayoutElement to a GameObject only when it has none yet.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
	public class BaseCtrl : BaseScript
    {
        private UIWindow _window;

		protected override void Init()
        {
            base.Init();

			// Paired with the OffEvent in Remove; subclasses overriding Init or Remove must call
			// the base so the handler is not left registered.
			Common.OnEvent(Common.eventChangeLanguage, OnChangeLanguage);
        }

        protected override void Remove()
        {
            base.Remove();
            Common.OffEvent(Common.eventChangeLanguage, OnChangeLanguage);
        }

		protected virtual void OnChangeLanguage(object[] args) {
		}

        public UIWindow Window
        {
            get
            {
                // On a miss _window stays null, so the walk up the parents repeats on every access
                // until a UIWindow is found.
                if (!_window)
                {
                    Transform p = transform;
                    while (p && !(_window = p.GetComponent<UIWindow>()))
                        p = p.parent;
                }
                return _window;
            }
        }

        public static ContentSizeFitter FitContentSize(GameObject go)
        {
            ContentSizeFitter fitter = go.GetComponent<ContentSizeFitter>();
            if (!fitter)
            {
                fitter = go.AddComponent<ContentSizeFitter>();
                fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            return fitter;
        }

        public static LayoutElement AddLayoutElement(GameObject go)
        {
            LayoutElement le = go.GetComponent<LayoutElement>();
            if (!le)
            {
                RectTransform rt = go.GetComponent<RectTransform>();
                Vector2 s = rt.GetSize();
                // With both anchors at one point, sizeDelta equals the rect's size, so the
                // measured size is fixed before it becomes the preferred size.
                rt.anchorMax = rt.anchorMin = Common.vector2Center;
                rt.sizeDelta = s;

                le = go.AddComponent<LayoutElement>();
                le.preferredWidth = s.x;
                le.preferredHeight = s.y;
            }
            return le;
        }

    }
}
