/*
 * Places an object in pixel coordinates relative to an anchor on the adapted screen, applying the
 * stored position once the app has started.
 */
using UnityEngine;

namespace Framework {
    public class TransformAdapted2d : BaseScript {

        public Vector2 position;
        public Vector2 anchor = new Vector2(0.5f, 0.5f);
        public Vector2 Position {
            set {
                SetPosition(value);
            }
            get {
                return position;
            }
        }

        void SetPosition(Vector2 p) {
            position = p;
            var size = Utility2d.AdaptedScreenSize;
            // Anchor (0.5, 0.5) is the centre. With an adapted width of 1136, an anchor x of 1
            // shifts x by (1 - 0.5) * 1136 = +568 pixels.
            p.x = position.x + (anchor.x - 0.5f) * size.x;
            p.y = position.y + (anchor.y - 0.5f) * size.y;
            // The stored position field keeps the unanchored value, and only the transform
            // receives the shifted one.
            transform.SetPosition(p);
        }

        void OnAppStart(object p) {
            Position = position;
        }

        protected override void Init() {
            base.Init();
            if (Framework.App.Started) {
                OnAppStart(null);
            }
            else {
                Common.OnEvent("app_start", OnAppStart);
            }
        }
    }
}
