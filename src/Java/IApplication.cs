/*
 * Provides application-wide constants and static switches, plus an instance surface whose methods
 * only log through Log.incompletion and return fixed defaults. iApplicationInit sets the switches
 * once from master, then prepares graphics and the screen size, and the static getters just read
 * those switches. log_eanble is false by default and in both init branches, so the stub logging
 * prints nothing unless that field is changed.
 */
using UnityEngine;

namespace Java
{
  public class IApplication
  {
    /// <summary>
    /// Launch targets, launch-origin codes and suspend causes are plain ints, and some of them
    /// share a value; LAUNCHED_FROM_MENU and LAUNCHED_FROM_FELICA_ADHOC, for example, are both 0.
    /// </summary>
    public const int LAUNCH_AS_LAUNCHER = 4;
    public const int LAUNCH_BROWSER = 1;
    public const int LAUNCH_BROWSER_SUSPEND = 13;
    public const int LAUNCH_IAPPLI = 3;
    public const int LAUNCH_MAIL_LAST_INCOMING = 10;
    public const int LAUNCH_MAIL_RECEIVED = 7;
    public const int LAUNCH_MAIL_SENT = 8;
    public const int LAUNCH_MAIL_UNSENT = 9;
    public const int LAUNCH_MAILMENU = 5;
    public const int LAUNCH_SCHEDULER = 6;
    public const int LAUNCH_VERSIONUP = 2;
    public const int LAUNCHED_AFTER_DOWNLOAD = 1;
    public const int LAUNCHED_AS_CONCIERGE = 3;
    public const int LAUNCHED_AS_ILET = 9;
    public const int LAUNCHED_FROM_BROWSER = 5;
    public const int LAUNCHED_FROM_EXT = 4;
    public const int LAUNCHED_FROM_FELICA_ADHOC = 0;
    public const int LAUNCHED_FROM_IAPPLI = 7;
    public const int LAUNCHED_FROM_LAUNCHER = 8;
    public const int LAUNCHED_FROM_LOCATION_IMAGE = 14;
    public const int LAUNCHED_FROM_LOCATION_INFO = 13;
    public const int LAUNCHED_FROM_MAILER = 6;
    public const int LAUNCHED_FROM_MENU = 0;
    public const int LAUNCHED_FROM_MENU_FOR_DELETION = 20;
    public const int LAUNCHED_FROM_PHONEBOOK = 15;
    public const int LAUNCHED_FROM_TIMER = 2;
    public const int LAUNCHED_FROM_TORUCA = 18;
    public const int LAUNCHED_MSG_RECEIVED = 10;
    public const int LAUNCHED_MSG_SENT = 11;
    public const int LAUNCHED_MSG_UNSENT = 12;
    public const int SUSPEND_BY_IAPP = 2;
    public const int SUSPEND_BY_NATIVE = 1;
    public const int SUSPEND_CALL_IN = 1024;
    public const int SUSPEND_CALL_OUT = 512;
    public const int SUSPEND_MAIL_RECEIVE = 4096;
    public const int SUSPEND_MAIL_SEND = 2048;
    public const int SUSPEND_MESSAGE_RECEIVE = 8192;
    public const int SUSPEND_MULTITASK_APPLICATION = 32768;
    public const int SUSPEND_PACKETIN = 4096;
    public const int SUSPEND_SCHEDULE_NOTIFY = 16384;

    /// <summary>
    /// Constructing an instance only logs and sets up no state.
    /// </summary>
    public IApplication()
    {
        Log.incompletion("IApplication");
    }

    /// <summary>
    /// Chooses which branch of iApplicationInit runs: true leaves debug_prg and debugSpeed_flg off,
    /// and false turns both on. It must be set before the first init call to have any effect.
    /// </summary>
    public static bool master = true;
    public static int sys_not_flip_cnt_flg;
    /// <summary>
    /// tex_margin starts at default_tex_margin but, unlike it, can be changed at run time.
    /// </summary>
    public static float tex_margin = 0.5F;
    public const float default_tex_margin = 0.5F;
    /// <summary>
    /// Resource path prefixes; each shader path is SHADER_PATH followed by a shader name.
    /// </summary>
    public const string SHADER_PATH = "Shader/";
    public const string KEY_PAD_PATH = "Keypad/";
    public const string DEFAULT_SHADER_PATH = "Shader/VertexLit";
    public const string TEXT_SHADER_PATH = "Shader/Text";
    public const string ADD_SHADER_PATH = "Shader/Additive";
    public const string SUB_SHADER_PATH = "Shader/Subtract";
    /// <summary>
    /// Set after the first iApplicationInit so that later calls skip all setup.
    /// </summary>
    private static bool initFlg = false;

    private static bool debug_prg = false;

    private static bool debug_flg = false;

    private static bool debugSpeed_flg = false;

    private static bool log_eanble = false;

    private static bool alpha_flg = false;

    private static bool configDisable = false;

    private static bool countFPS = false;

    private static bool paymentDisable = false;

    private static bool paymentCancel = false;

    private static bool keybordUse = false;
    
    private static bool priritecTeikoku = false;

    public static void iApplicationInit()
    {
        // The guard makes setup run once. Later calls only reassign initFlg, so changing master
        // afterwards does not change the switches.
        if (!initFlg)
        {
            // Graphics is fetched first, and CameraInit and Display.init run after the switches
            // are set. Display.init copies Screen's size, so ViewPort scales against the real
            // screen instead of the 480 by 320 default.
            Graphics.getGraphics();
            if (master)
            {
                debug_prg = false;
                debug_flg = false;
                log_eanble = false;
                alpha_flg = false;
                debugSpeed_flg = false;
                configDisable = false;
                countFPS = false;
                paymentDisable = false;
                paymentCancel = false;
                keybordUse = true;
            }
            else
            {
                debug_prg = true;
                debugSpeed_flg = true;
                debug_flg = false;
                log_eanble = false;
                alpha_flg = false;
                configDisable = false;
                countFPS = false;
                paymentDisable = false;
                paymentCancel = false;
                keybordUse = true;
            }
            Graphics.CameraInit();
            Display.init();
            // Reset on the first init whatever master is.
            priritecTeikoku = false;
        }
        initFlg = true;
    }

    public static bool DebugMode()
    {
        return debug_prg;
    }

    public static bool DebugFlg()
    {
        return debug_flg;
    }

    public static bool DebugSpeedFlg()
    {
        return debugSpeed_flg;
    }

    public static bool LogEnable()
    {
        return log_eanble;
    }

    public static bool AlphaFlg()
    {
        return alpha_flg;
    }

    /// <summary>
    /// UseConfig and PaymentFlg return the inverse of their disable fields, so both report true
    /// after either init branch.
    /// </summary>
    public static bool UseConfig()
	{
		return !configDisable;
	}
	
	public static bool CountFPS()
	{
		return countFPS;
	}
	
	public static bool PaymentFlg()
	{
		return !paymentDisable;
	}
	
	public static bool PaymentCancel()
	{
		return paymentCancel;
	}
	
	public static bool KeybordUse()
	{
		return keybordUse;
	}
    
	public static bool PriritecTeikoku()
	{
		return priritecTeikoku;
	}
	
    /// <summary>
    /// Each stub from here on only calls Log.incompletion and then returns a fixed default: null
    /// for objects and arrays, 0 for ints, false for bools, an empty string from getParameter and
    /// "dummy" from getSourceURL.
    /// </summary>
    public void clearMoved()
    {
        Log.incompletion("IApplication");
    }

    public string[] getArgs()
    {
        Log.incompletion("IApplication");
        return null;
    }

    /// <summary>
    /// Always returns null, so callers never receive an app object.
    /// </summary>
    public static IApplication getCurrentApp()
    {
        Log.incompletion("IApplication");
        return null;
    }

    public ScheduleDate getLaunchTime(int index)
    {
        Log.incompletion("IApplication");
        return null;
    }

    public int getLaunchType()
    {
        Log.incompletion("IApplication");
        return 0;
    }

    public string getParameter(string name)
    {
        Log.incompletion("IApplication");
        return string.Empty;
    }

    public PushManager getPushManager()
    {
        Log.incompletion("IApplication");
        return null;
    }

    public string getSourceURL()
    {
        Log.incompletion("IApplication");
        return "dummy";
    }

    public int getSuspendInfo()
    {
        Log.incompletion("IApplication");
        return 0;
    }

    public bool isMoved()
    {
        Log.incompletion("IApplication");
        return false;
    }

    public bool isMovedFromOtherTerminal()
    {
        Log.incompletion("IApplication");
        return false;
    }

    public void launch(int target, string[] args)
    {
        Log.incompletion("IApplication");
    }

    public void resume()
    {
        Log.incompletion("IApplication");
    }

    public void setLaunchTime(int index, ScheduleDate date)
    {
        Log.incompletion("IApplication");
    }

    public void start()
    {
        Log.incompletion("IApplication");
    }

    public void terminate()
    {
        Log.incompletion("IApplication");
    }
  }
}
