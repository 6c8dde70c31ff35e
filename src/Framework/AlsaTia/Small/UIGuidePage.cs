/*
 * A guide page whose GameObject name is its index. The title shows index + 1. End emits
 * "guide_end" with the index once per activation.
 */
using UnityEngine;

namespace Framework.AlsaTia.Small {
	public class UIGuidePage : BaseScript {
		public TextCtrl textTitle;

		private bool ended;

		public virtual void Activate (bool b) {
			ended = false;
		}

		public virtual void End() {
			if (!ended) {
				ended = true;
				Common.EmitEvent ("guide_end", int.Parse (name));
			}
		}

		protected override void Active() {
			base.Active ();
			textTitle.SetTextFormat(int.Parse(name) + 1);
		}
	}
}
