/*
 * Paged level-select window. Init caches the buttons under levelBtns and derives totalPage. OnShow
 * opens the page holding the last level recorded under score "0". Each Page assignment relabels
 * the buttons only when the page changes, then always refreshes unlock state and star fill. Levels
 * up to that score plus one are unlocked, and a pressed level opens "UIGame" with "level;0".
 */
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;
using Framework;

namespace Framework.AlsaTia.Small
{
	public class UILevel : UIWindow
	{
		public Transform levelBtns;

		public Text textPage;
		public TextCtrl textTitle;

		public int totalLevel;

		public int Page {
			get
			{
				return page;
			}
			set
			{
				SetPage(value);
			}
		}

		public int PageSize {
			get {
				return levelBtns.childCount;
			}
		}
		
		int page = -1;

		public void OnBtnPrev()
		{
			// C# % keeps the sign, so page 0 gives -1, which wraps to totalPage-1 (page 3 when
			// there are 4 pages).
			int index = (page-1)%totalPage;
			if(index<0)
			{
				index += totalPage;
			}

			if(index>=0)
			{
				Page = index;
			}

		}

		public void OnBtnNext()
		{
			int index = (page+1)%totalPage;
			if(index<=totalPage-1)
			{
				Page = index;
			}
		}

		public void OnBtnLevel()
		{
			GameObject go = UISystem.CurrentSelectedGameObject;
			// Adds the value for the button name to the page offset: 4 on page 2 with 20 buttons
			// gives 4+40+1 = 45.
			int level = go.name.GetIndex() + page * PageSize + 1;

			if (level <= totalLevel) {
				Hide ();
				string param=level.ToString()+";0";
				Framework.App.UI.Show ("UIGame", param);
			} else {
				UIDialog.ShowDialog1(1011, 1012, 0, ()=>{

					SDKSystem.ShowComment();
					
				}, UIShowLevel.Default);
			}
		}

		Transform[] btns;

		int totalPage;

		void TryLevel(int id)
		{
			if(id<=0)
				return;
			int hiScore = GameBase.GetScore("0") + 1;
			if(id<=hiScore)
			{
				Hide();
				string param=id.ToString()+";0";
				Framework.App.UI.Show("game", param);
			}
			else
			{
				UITip.ShowTip(string.Format(Common.String(1013), id), UIShowLevel.Framework);
			}
		}

		void SetPage(int p)
		{
			// UpdatePage still runs on an unchanged page, so stars and unlocks refresh every time
			// the page is set.
			if(page != p)
			{
				page = p;
				ShowPage();
			}

			UpdatePage();
		}

		void ShowPage()
		{
			int hiScore = GameBase.GetScore("0") + 1;
			int p = page * PageSize + 1;
			for(int i = 0; i < btns.Length; i++)
			{
				Transform t = btns[i];
				if(p + i <= totalLevel)
				{
					t.gameObject.SetActive(true);

					t.FindChild("Text").GetComponent<Text>().text = (i+p).ToString();
					t.GetComponent<Button>().interactable = i + p <= hiScore;
				}	
				else
				{
					t.gameObject.SetActive(false);
				}
			}

			textPage.text = (page+1).ToString();
		}

		void UpdatePage()
		{
			int hiScore = GameBase.GetScore("0") + 1;
			int p = page * PageSize + 1;
			for(int i = 0; i < btns.Length; i++)
			{
				Transform t = btns[i];
				if(p + i <= totalLevel)
				{
					bool interactable = i + p <= hiScore;
					t.GetComponent<Button>().interactable = interactable;
					Image image = t.GetComponent<Image>();
					// Resets to full, then 2 stars gives 2/3; locked or starless levels stay full.
					image.fillAmount = 1;
					if(interactable)
					{
						int star = Framework.Record.Get("star" + (i+p), 0);
						if(star>=1)
						{
							image.fillAmount = star/3f;
						}
					}
				}	
			}
		}

		public override void OnShow ()
		{
			int lastScore = GameBase.GetScore("0");

			// Integer division truncates toward zero, so with 20 buttons a score of 0 or 20 gives
			// page 0 and 21 gives page 1.
			int p = (lastScore-1) / PageSize;
			
			Page = p;
		}

		public override void OnHide ()
		{
		}

		protected override void Init ()
		{
			base.Init ();

			int size = levelBtns.childCount;
			btns = new Transform[size];
			for (int i = 0; i < size; i++)
			{
				btns[i] = levelBtns.GetChild(i);
			}

			// Ceiling division: 45 levels at 20 per page gives 44/20+1 = 3.
			totalPage = (totalLevel - 1)/size + 1;
		}
	}

}
