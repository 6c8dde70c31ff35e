using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
	/// <summary>
	/// Turns enabling and disabling into the onActivate and onDeactivate events. Each fires only
	/// when it has listeners set in the inspector.
	/// </summary>
	public class PageBase : BaseScript {
		public UnityEngine.Events.UnityEvent onActivate;
		
		public UnityEngine.Events.UnityEvent onDeactivate;

		public virtual void OnActivate() {
			if (onActivate.GetPersistentEventCount() > 0) {
				onActivate.Invoke();
			}
		}

		public virtual void OnDeactivate() {
			if (onDeactivate.GetPersistentEventCount() > 0) {
				onDeactivate.Invoke();
			}
		}

		protected override void Enable(bool en) {
			base.Enable(en);

			//call event
			if (en) {
				OnActivate();
			} else {
				OnDeactivate();
			}
		}
	}
}
