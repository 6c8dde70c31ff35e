/*
 * Converts between pixels and world units at PixelsPerUnit, and works out the orthographic camera
 * size and adapted screen size for a resolution policy against App.Instance.designSize.
 * CalcCameraOrthoSize returns the size and also stores adaptedScreenSize, which the AdaptedScreen
 * and ScreenScale properties read, so they are zero until it has run, for example through Init.
 * Transform extensions read and write positions in pixels, and the Direction4 tables map each
 * direction to a vector, rotation and name by its enum value.
 */
using UnityEngine;

namespace Framework {
    public static class Utility2d {
        public static float PixelsPerUnit = 100;
        /// <summary>
        /// Set only by CalcCameraOrthoSize, in the same units as designSize.
        /// </summary>
        static Vector2 adaptedScreenSize = Vector2.zero;

        public static void Init() {
            // Called for its side effect on adaptedScreenSize, and the returned size is discarded.
            // App.Instance must exist, because its policy is read before the call.
            CalcCameraOrthoSize(
                App.Instance.resolutionPolicy
            );
        }

        public static float DesignScreenHalfWidth {
            get { return App.Instance.designSize.x / 2f; }
        }

        public static float DesignScreenHalfHeight {
            get { return App.Instance.designSize.y / 2f; }
        }


        public static Vector2 AdaptedScreenSize {
            get { return adaptedScreenSize; }
        }

        public static float AdaptedScreenHalfWidth {
            get { return adaptedScreenSize.x / 2f; }
        }

        public static float AdaptedScreenHalfHeight {
            get { return adaptedScreenSize.y / 2f; }
        }

        public static float AspectRatio {
            get { return (float)Screen.width / (float)Screen.height; }
        }

        public static float ScreenScaleX {
            // Design units per screen pixel across, so an adapted width of 1136 on a
            // 2272-pixel-wide screen gives 0.5.
            get { return adaptedScreenSize.x / Screen.width; }
        }

        public static float ScreenScaleY {
            get { return adaptedScreenSize.y / Screen.height; }
        }

        public static float I2P(float i) {
            return i * Screen.dpi;
        }

        public static float P2I(float p) {
            return p / Screen.dpi;
        }

        /// <summary>
        /// Only the fixed policies can report smaller: FixedWidth when the screen is wider than the
        /// design aspect, and FixedHeight when it is narrower. For example, a 1136x640 design
        /// (1.775) on a 4:3 screen (1.333) counts as smaller under FixedHeight.
        /// </summary>
        static public bool IsScreenSmallerThanDesign(ResolutionPolicy p) {
            bool smaller = false;
            if (App.Instance) {
                var size = App.Instance.designSize;
                switch (p) {
                    case ResolutionPolicy.ShowAll:
                        break;
                    case ResolutionPolicy.NoBorder:
                        break;
                    case ResolutionPolicy.FixedWidth:
                        smaller = size.x / size.y < AspectRatio;
                        break;
                    case ResolutionPolicy.FixedHeight:
                        smaller = size.x / size.y > AspectRatio;
                        break;
                }
            }
            return smaller;
        }

        static public float CalcCameraOrthoSize(ResolutionPolicy p) {
            // Stays 1, with adaptedScreenSize unchanged, for any policy not listed, such as None.
            // The method returns 0 only when App.Instance is missing.
            float orthoSize = 1f;
            if (!App.Instance)
                return 0;

            var size = App.Instance.designSize;

            switch (p) {
                case ResolutionPolicy.ShowAll: {
                        float scaleFactorW = (float)Screen.width / size.x;
                        float scaleFactorH = (float)Screen.height / size.y;

                        float realHeight = 0;

                        // ShowAll fits the whole design on screen. For a 1136x640 design on a
                        // 1024x768 screen, scaleW is 0.90 and scaleH is 1.2, so realHeight = 1136
                        // / 1.333 = 852, the ortho size is 4.26 and the adapted size is 1136 x
                        // 852.
                        if (scaleFactorH <= scaleFactorW) {
                            realHeight = size.y;
                        }
                        else {
                            realHeight = size.x / AspectRatio;
                        }

                        // The orthographic size is half the visible height in world units.
                        orthoSize = realHeight / PixelsPerUnit / 2f;

                        adaptedScreenSize.Set(realHeight * AspectRatio, realHeight);
                    }
                    break;

                case ResolutionPolicy.NoBorder: {
                        float scaleFactorW = (float)Screen.width / size.x;
                        float scaleFactorH = (float)Screen.height / size.y;

                        float realHeight = 0;

                        // NoBorder fills the screen and crops the overflow, so the comparison is
                        // reversed. On the same 1024x768 screen, realHeight stays 640 and the
                        // adapted width is 853, cutting off the design's sides.
                        if (scaleFactorH >= scaleFactorW) {
                            realHeight = size.y;
                        }
                        else {
                            realHeight = size.x / AspectRatio;
                        }

                        orthoSize = realHeight / PixelsPerUnit / 2f;
                        adaptedScreenSize.Set(realHeight * AspectRatio, realHeight);

                    }
                    break;
                case ResolutionPolicy.FixedWidth:
                    // The full design width is always visible, and the visible height follows the
                    // screen aspect.
                    float realH = size.x / AspectRatio;
                    orthoSize = realH / PixelsPerUnit / 2f;
                    adaptedScreenSize.Set(size.x, size.x / AspectRatio);
                    break;
                case ResolutionPolicy.FixedHeight:
                    // The design height is kept, and the visible width follows the screen aspect.
                    orthoSize = size.y / PixelsPerUnit / 2f;
                    adaptedScreenSize.Set(size.y * AspectRatio, size.y);
                    break;
            }

            return orthoSize;
        }

        public static float P2U(float pixel) {
            return pixel / PixelsPerUnit;
        }

        public static float U2P(float unit) {
            return unit * PixelsPerUnit;
        }

        public static Vector3 P2UVec3(Vector3 v) {
            return new Vector3(v.x / PixelsPerUnit, v.y / PixelsPerUnit, v.z);
        }

        public static Vector3 U2PVec3(Vector3 v) {
            return new Vector3(v.x * PixelsPerUnit, v.y * PixelsPerUnit, v.z);
        }

        public static Vector3 GetPosition(this Transform t) {
            return U2PVec3(t.position);
        }

        public static Vector3 GetLocalPosition(this Transform t) {
            return U2PVec3(t.localPosition);
        }

        public static void SetPosition(this Transform t, Vector3 posInPixel) {
            t.position = P2UVec3(posInPixel);
        }

        /// <summary>
        /// The Vector2 and float overloads set z to 0, while the Vector3 overloads scale only x and
        /// y and keep z.
        /// </summary>
        public static void SetPosition(this Transform t, Vector2 posInPixel) {
            t.position = new Vector3(
                P2U(posInPixel.x),
                P2U(posInPixel.y),
                0f);
        }

        public static void SetPosition(this Transform t, float x, float y) {
            t.position = new Vector3(
                P2U(x),
                P2U(y));
        }

        public static void SetLocalPosition(this Transform t, Vector3 posInPixel) {
            t.localPosition = P2UVec3(posInPixel);
        }

        public static void SetLocalPosition(this Transform t, Vector2 posInPixel) {
            t.localPosition = new Vector3(
                P2U(posInPixel.x),
                P2U(posInPixel.y),
                0f);
        }

        public static void SetLocalPosition(this Transform t, float x, float y) {
            t.localPosition = new Vector3(
                P2U(x),
                P2U(y));
        }


        /// <summary>
        /// The values also serve as indices into the Direction4 arrays below, so their order must
        /// match. None (-1) is outside those arrays.
        /// </summary>
        public enum Direction4 {
            None = -1,
            Down = 0,
            Right = 1,
            Up = 2,
            Left = 3,
        }

        public static Vector2[] Direction4Vecs = new Vector2[] {
            Vector2.down,
            Vector2.right,
            Vector2.up,
            Vector2.left,
        };

        /// <summary>
        /// Rotations about z that turn an up-facing object toward each direction, in Down, Right,
        /// Up, Left order.
        /// </summary>
        public static Quaternion[] Direction4Rots = new Quaternion[] {
            Quaternion.Euler(0f, 0f, 180f),
            Quaternion.Euler(0f, 0f, -90f),
            Quaternion.identity,
            Quaternion.Euler(0f, 0f, 90f),
        };

        public static string[] Direction4Strings = new string[] {
            "down",
            "right",
            "up",
            "left",
        };


        public static Vector2 Dir2Vec(Direction4 d) {
            return Direction4Vecs[(int)d];
        }

        public static Quaternion Dir2Rot(Direction4 d) {
            return Direction4Rots[(int)d];
        }

        public static string Dir2Str(Direction4 d) {
            return Direction4Strings[(int)d];
        }
    }
}
