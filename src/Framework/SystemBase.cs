/*
 * Base for systems with a prepared flag: Prepare sets it and returns null, Unprepare clears it.
 * Subclasses call base.Prepare after their own loading to mark readiness.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Framework
{	
	public class SystemBase : BaseScript
	{
		bool prepared = false;

		public string Name { get; set; }		// system name
		public bool Prepared {					// system inited?
			get {
				return prepared;
			}
		}

		public virtual IEnumerator Prepare()
		{
			prepared = true;
			return null;
		}

		public virtual void Unprepare()
		{
			// do release
			prepared = false;
		}
	}
}
