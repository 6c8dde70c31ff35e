/*
 * Records the most recently initialized level in the static active field.
 */
using UnityEngine;

namespace Framework.AlsaTia {
	public class LevelBase : BaseScript {
		public static LevelBase active;

		protected override void Init () {
			base.Init ();
			active = this;
		}
	}
}
