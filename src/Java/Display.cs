/*
 * Holds key and key-event code constants and caches the screen size in static fields that ViewPort
 * reads for its scaling; init must run before those sizes match the real screen.
 */
using UnityEngine;

namespace Java
{
  internal class Display
  {
    public const int KEY_0 = 0;
    public const int KEY_1 = 1;
    public const int KEY_2 = 2;
    public const int KEY_3 = 3;
    public const int KEY_4 = 4;
    public const int KEY_5 = 5;
    public const int KEY_6 = 6;
    public const int KEY_7 = 7;
    public const int KEY_8 = 8;
    public const int KEY_9 = 9;
    public const int KEY_ASTERISK = 10;
    public const int KEY_POUND = 11;

    /// <summary>
    /// Direction, select, soft and shift keys use 16 to 27, which leaves 12 to 15 unassigned after
    /// the pound key.
    /// </summary>
    public const int KEY_LEFT = 16;
    public const int KEY_UP = 17;
    public const int KEY_RIGHT = 18;
    public const int KEY_DOWN = 19;
    public const int KEY_SELECT = 20;
    public const int KEY_SOFT1 = 21;
    public const int KEY_SOFT2 = 22;
    public const int KEY_CANCEL = 23;
    public const int KEY_IAPP = 24;
    public const int KEY_SCREEN = 25;
    public const int KEY_LEFT_SHIFT = 26;
    public const int KEY_RIGHT_SHIFT = 27;

    public const int KEY_PRESSED_EVENT = 0;
    public const int KEY_RELEASED_EVENT = 1;

    public Display()
    {

    }

    /// <summary>
    /// Until init runs, Width and Height report these 480 by 320 values.
    /// </summary>
    static float width = 480;
    static float height = 320;

    public static void init()
    {
        width = Screen.width;
        height = Screen.height;

    }

    public static float Width()
    {
        return width;
    }

    public static float Height()
    {
        return height;
    }
  }
}
