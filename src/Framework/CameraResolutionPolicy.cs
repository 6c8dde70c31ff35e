/*
 * Sets an orthographic camera's size from a resolution policy when the component awakes. The
 * scene's own policy overrides the App-wide one unless it is None. The last component to awake
 * becomes the static active instance, which CurrentResolutionPolicy reads. With adaptSmallerScreen
 * set, a screen that the design does not fit under the chosen policy falls back to ShowAll.
 */
using UnityEngine;

namespace Framework {
    public class CameraResolutionPolicy : MonoBehaviour {
        public static CameraResolutionPolicy active;
        public Camera theCamera;

        public ResolutionPolicy resolutionPolicy = ResolutionPolicy.None; // COMMENT_EN: ResolutionPolicy of the whole scene. If is none, the policy of the App object of each scene will be used. COMMENT_CN: 本场景的ResolutionPolicy, 如果为None，则使用每个场景里App物件的policy
        public bool adaptSmallerScreen = false;

        public static ResolutionPolicy CurrentResolutionPolicy {
            get {
                ResolutionPolicy p = ResolutionPolicy.None;
                if (active)
                    p = active.resolutionPolicy;
                // Falls back to the App policy when no component is active or its policy is None,
                // and stays None if neither gives a policy.
                if (p == ResolutionPolicy.None && App.Instance)
                    p = App.Instance.resolutionPolicy;
                return p;
            }
        }

        void UpdateCamera() {
            if (theCamera) {

                // ShowAll is used when this component's policy is None and there is no App
                // instance.
                ResolutionPolicy policy = ResolutionPolicy.ShowAll;

                if (resolutionPolicy == ResolutionPolicy.None) {
                    if (App.Instance)
                        policy = App.Instance.resolutionPolicy;
                }
                else {
                    policy = resolutionPolicy;
                }

                if (adaptSmallerScreen) {
                    if (Utility2d.IsScreenSmallerThanDesign(policy)) {
                        policy = ResolutionPolicy.ShowAll;
                    }
                }

                float orthoSize = Utility2d.CalcCameraOrthoSize(policy);
                // CalcCameraOrthoSize returns 0 when there is no App instance, and the camera's
                // size is then left unchanged.
                if (orthoSize > 0) {
                    theCamera.orthographicSize = orthoSize;
                }
            }
        }


        void Awake() {
            active = this;
            if (!theCamera) {
                theCamera = GetComponent<Camera>();
            }
            if (!theCamera) {
                theCamera = Camera.main;
            }

            UpdateCamera();
        }
    }
}
