/*
 * Space toggles an open flag and passes it to the animator's "open" bool parameter.
 */
using UnityEngine;

namespace Framework
{
    public class TestUISystem : BaseScript
    {
        public Animator anim;

        bool open = false;

        protected override void UpdateLogic()
        {
            base.UpdateLogic();

            if (Input.GetKeyDown(KeyCode.Space))
            {
                open = !open;
                anim.SetBool("open", open);
            }
        }
    }
}
