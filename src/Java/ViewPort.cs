/*
 * Maps the fixed game resolution onto the real screen. scaleSizePar picks one uniform scale that
 * fits GAME_WIDTH by GAME_HEIGHT inside Display's size, and the viewport methods center that
 * scaled area and load a pixel matrix whose y grows downward. getViewPointerPos runs the inverse
 * mapping for a pointer, so Display.init should run before any of these methods.
 */
using UnityEngine;

namespace Java
{
    internal static class ViewPort
    {
        /// <summary>
        /// Mutable: isWideScreen raises GAME_WIDTH to 1136, and nothing here sets it back, so every
        /// later call uses the wider value.
        /// </summary>
        public static float GAME_WIDTH = 960f;
        public static float GAME_HEIGHT = 640;

        public static Mode m_mode;

        public enum Mode
        {
            WIDE,
            TOLL
        }

        public static bool isWideScreen()
        {
            // The 1.775 ratio matches 1136 by 640. A 1920 by 1080 screen gives about 1.777 and
            // switches to the wider width, while 960 by 640 gives 1.5 and leaves the width
            // unchanged.
            if ((Display.Width() / Display.Height()) >= 1.775f)
            {
                GAME_WIDTH = 1136;
                return true;
            }
            return false;
        }

        public static void setOrientation(Mode mode)
        {
            m_mode = mode;
        }

        public static Mode getOrientation()
        {
            return m_mode;
        }

        public static float scaleSizePar()
        {
            float size = 1.0f;
            // Takes the smaller of the two axis ratios so the whole game area fits on screen. For
            // a 1920 by 1080 screen and a 960 by 640 game, 2.0 against 1.6875 gives 1.6875.
            if ((Display.Width() / GAME_WIDTH) > (Display.Height() / GAME_HEIGHT))
            {
                size = Display.Height() / GAME_HEIGHT;
            }
            else
            {
                size = Display.Width() / GAME_WIDTH;
            }
            return size;
        }

        public static void setGameViewPort()
        {
            float width = GAME_WIDTH;
            Rect viewportRect = new Rect();
            viewportRect.x = 0;
            viewportRect.y = 0;
            // The GL viewport is padded by one game pixel in each direction before scaling and
            // then centered. The camera pixelRect below uses the unpadded size at the same origin.
            viewportRect.width = (width + 1.0f) * scaleSizePar();
            viewportRect.height = (GAME_HEIGHT + 1.0f) * scaleSizePar();
            viewportRect.x = Display.Width() *0.5f - viewportRect.width *0.5f;
            viewportRect.y = Display.Height()*0.5f -  viewportRect.height *0.5f;
            GL.Viewport(viewportRect);

            float left = 0.0f;
            float right = (GAME_WIDTH) * scaleSizePar();
            float bottom = GAME_HEIGHT * scaleSizePar();
            float top = 0.0f;
            GL.LoadPixelMatrix(left, right, bottom, top);
            Rect pixelRect = new Rect();
            pixelRect.x = viewportRect.x;
            pixelRect.y = viewportRect.y;
            pixelRect.width = width*scaleSizePar();
            pixelRect.height = GAME_HEIGHT*scaleSizePar();
            Camera.main.pixelRect = pixelRect;
        }

        public static Rect getKeyPadViewRect()
        {
            float width = GAME_WIDTH;
            Rect rect = new Rect()
            {
                x = 0,
                y = 0,
                width = width,
                height = GAME_HEIGHT,
            };
            return rect;
        }

        public static void setKeyPadViewPort()
        {
            Rect r = getKeyPadViewRect();
            r.width *= scaleSizePar();
            r.height *= scaleSizePar();
            r.x = Display.Width() * 0.5f - r.width * 0.5f;
            r.y = Display.Height() * 0.5f - r.height * 0.5f;
            GL.Viewport(r);
            float left = 0.0f;
            float right = 0.0f;
            float bottom = 0.0f;
            float top = 0.0f;
            left = 0.0f;
            right = GAME_WIDTH * scaleSizePar();
            bottom = GAME_HEIGHT * scaleSizePar();
            top = 0.0f;
            GL.LoadPixelMatrix(left, right, bottom, top);
        }

        public static void getViewPointerPos(Mode mode, ref Vector2 pointer)
        {

            Rect viewPort = getKeyPadViewRect();
            viewPort.width *= scaleSizePar();
            viewPort.height *= scaleSizePar();
            viewPort.x = Display.Width() * 0.5f - viewPort.width * 0.5f;
            viewPort.y = Display.Height() * 0.5f - viewPort.height * 0.5f;
            // Removes the centering offset, rescales to game units, and then flips y so that 0 is
            // the top edge. With scale 1.6875 the area is 1620 by 1080 at x 150, so pointer (150,
            // 1080) maps to (0, 0).
            pointer.x = pointer.x - viewPort.x;
            pointer.y = pointer.y - viewPort.y;
            pointer.x = pointer.x * (GAME_WIDTH * (1.0f / viewPort.width));
            pointer.y = pointer.y * (GAME_HEIGHT * (1.0f / viewPort.height));
            float x = pointer.x;
            float y = GAME_HEIGHT - pointer.y;
            pointer.x = x;
            pointer.y = y;
        }

        public static void getViewPointerPos(ref Vector2 pointer)
        {
            getViewPointerPos(Mode.WIDE, ref pointer);
        }
    }
}
