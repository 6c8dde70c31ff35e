/*
 * Modal dialog on UIWindow with a title, a content text and up to three buttons (negative,
 * neutral, positive). CreateDialog shows a new, uniquely named instance in the container for the
 * given level and marks it to close on hide. The ShowDialog overloads then fill the texts and set
 * up only the buttons that were asked for: string overloads take literal text, int overloads take
 * string ids resolved by Common.String. Each button handler hides the dialog first and then runs
 * its stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Framework
{
	public class UIDialog :UIWindow {

		public GameObject btnNegative;
		public GameObject btnNeutral;
		public GameObject btnPositive;
		
		public TextCtrl textNegative;
		public TextCtrl textNeutral;
		public TextCtrl textPositive;

		public TextCtrl textTitle;
		public TextCtrl textContent;

        public RectTransform background;

		public bool touchHide;
		public Image hideImage;

        /// <summary>
        /// Incremented on every CreateDialog so each window gets its own name, e.g. UIDialog0 then
        /// UIDialog1, letting several dialogs be open at once.
        /// </summary>
        static int instanceCount = 0;

		public string Title{
            set { textTitle.SetTextRaw(value); }
		}

		public string Content{
            // After setting the text, the content rect's height is set to the text's preferred
            // height while its width is kept.
            set { textContent.SetTextRaw(value); RectTransform tr = textContent.transform as RectTransform; Vector2 v = tr.GetSize(); v.y = textContent.t.preferredHeight; tr.SetSize(v); }
		}

		public Vector2 BackgroundSize{
            set { SetBackgroundSize(value); }
		}

        public bool TouchHide{
            set { touchHide = value; }
        }

		public static UIDialog CreateDialog(UIShowLevel level = UIShowLevel.Default)
		{
            int id = instanceCount++;
            UIContainer container = App.UI.GetContainer(level);

            UIWindow window = App.UI.Show("UIDialog", container.gameObject, "UIDialog" + id.ToString());
            window.closeWhenHide = true;
            return window as UIDialog;
		}

        public static UIDialog ShowDialog(string content, string title = "", string neg = null, VoidDelegate cbNeg = null, string neu = null, VoidDelegate cbNeu = null, string pos = null, VoidDelegate cbPos = null, UIShowLevel level = UIShowLevel.Default)
		{
			UIDialog dialog = CreateDialog(level);
			dialog.Content = content;

            // A null or empty title leaves the prefab's title as it is.
            if (title!=null && title.Length > 0)
				dialog.Title = title;

			// A null label skips setting up that button; an empty one activates it with its prefab
			// label.
			if (neg != null)
                dialog.SetNegativeButton(neg, cbNeg);

            if (neu != null)
                dialog.SetNeutralButton(neu, cbNeu);

            if (pos != null)
                dialog.SetPositiveButton(pos, cbPos);

			return dialog;
		}

        public static UIDialog ShowDialog(int content, int title=-1, int neg = -1, VoidDelegate cbNeg = null, int neu = -1, VoidDelegate cbNeu = null, int pos = -1, VoidDelegate cbPos = null, UIShowLevel level = UIShowLevel.Default)
        {
            UIDialog dialog = CreateDialog(level);
            dialog.Content = Common.String(content);
            // Title is used only when above 0; for buttons -1 skips the button, 0 shows it with
            // the prefab label, and a positive id sets the label from Common.String.
            if (title > 0)
                dialog.Title = Common.String(title);

            if (neg >= 0)
                dialog.SetNegativeButton(neg!=0?Common.String(neg):null, cbNeg);

            if (neu >= 0)
                dialog.SetNeutralButton(neu != 0 ? Common.String(neu) : null, cbNeu);

            if (pos >= 0)
                dialog.SetPositiveButton(pos!=0?Common.String(pos):null, cbPos);

            return dialog;
        }

        public static UIDialog ShowDialog2(int content, int title = -1, int neg = 0, VoidDelegate cbNeg = null, int pos = 0, VoidDelegate cbPos = null, UIShowLevel level = UIShowLevel.Default)
        {
            // Defaults of 0 show both negative and positive buttons with their prefab labels; -1
            // keeps the neutral one unset.
            return ShowDialog(content, title, neg, cbNeg, -1, null, pos, cbPos, level);
        }

        public static UIDialog ShowDialog2(string content, string title=null, string neg="", VoidDelegate cbNeg=null, string pos="", VoidDelegate cbPos=null, UIShowLevel level = UIShowLevel.Default)
        {
            // Empty defaults show both buttons without relabeling; passing null for one skips it.
            return ShowDialog(content, title, neg,  cbNeg, null, null,pos,  cbPos, level);
        }

        public static UIDialog ShowDialog1(int content, int title = -1, int neu = 0, VoidDelegate cbNeu = null, UIShowLevel level = UIShowLevel.Default)
        {
            return ShowDialog(content, title, -1, null, neu,  cbNeu, -1, null, level);
        }

        public static UIDialog ShowDialog1(string content, string title=null, string neu="", VoidDelegate cbNeu=null, UIShowLevel level = UIShowLevel.Default)
        {
            return ShowDialog(content, title, null, null, neu, cbNeu, null, null, level);
        }

		public UIDialog SetNegativeButton(string s, VoidDelegate cb)
		{
			btnNegative.SetActive(true);
            // Null or empty text keeps the existing label while still activating the button and
            // storing the callback.
            if (s!=null && s.Length>0)
				textNegative.SetTextRaw(s);
			onBtnNegative = cb;
			return this;
		}

        public UIDialog SetNegativeButton(int id, VoidDelegate cb)
        {
            return SetNegativeButton(Common.String(id), cb);
        }

		public UIDialog SetNeutralButton(string s, VoidDelegate cb)
		{
			btnNeutral.SetActive(true);
            if (s != null && s.Length > 0)
				textNeutral.SetTextRaw(s);
			onBtnNeutral = cb;
			return this;
		}

        public UIDialog SetNeutralButton(int id, VoidDelegate cb)
        {
            return SetNeutralButton(Common.String(id), cb);
        }

		public UIDialog SetPositiveButton(string s, VoidDelegate cb)
		{
			btnPositive.SetActive(true);
            if (s != null && s.Length > 0)
				textPositive.SetTextRaw(s);
			onBtnPositive = cb;
			return this;
		}

        public UIDialog SetPositiveButton(int id, VoidDelegate cb)
        {
            return SetPositiveButton(Common.String(id), cb);
        }

        public UIDialog SetBackgroundSize(Vector2 size)
		{
			background.sizeDelta = size;
			return this;
		}

        public UIDialog SetTouchHide(bool b)
        {
            touchHide = b;
            Color c = hideImage.color;
            // Tap-to-hide dialogs get a fully transparent overlay; others get a half-transparent
            // one.
            c.a = b?0F:0.5F;
            hideImage.color = c;
			return this;
		}

		public UIDialog SetHideCallback(VoidDelegate cb)
		{
			onBtnHide = cb;
			return this;
		}

		public void OnBtnNegative()
		{
			// Hide runs before the callback, so anything the callback opens comes after this
			// dialog is hidden.
			Hide();
			if (onBtnNegative != null)
				onBtnNegative();
		}

		public void OnBtnNeutral()
		{
			Hide();
			if (onBtnNeutral != null)
				onBtnNeutral();
		}

		public void OnBtnPositive()
		{
			Hide();
			if (onBtnPositive != null)
				onBtnPositive();
		}
	
		public void OnBtnHide()
		{
			// Overlay taps do nothing unless touch hiding is on; onBtnHide runs only on this path.
			if(touchHide)
			{
				Hide();
				if (onBtnHide != null)
					onBtnHide();
			}
		}

        public override void OnShow()
		{
            // Pop-in: starts at 80% scale and eases to full size over 0.25 s.
            transform.localScale = Vector3.one * 0.8F;
            transform.DOScale(1F, 0.25F).SetEase(Ease.OutQuad);
		}

		protected VoidDelegate onBtnNegative;
		protected VoidDelegate onBtnNeutral;
		protected VoidDelegate onBtnPositive;
		protected VoidDelegate onBtnHide;

	}
}
