/*
 * Wraps calls from Unity C# into Android Java code through JNI. It keeps two static handles.
 * currentActivity is read from UnityPlayer's static currentActivity field and serves the purchase
 * flow, mail, news, web page and device checks. exe_plugin is a separately constructed Java object
 * that answers model, storage path and language queries. Each wrapper returns a fixed default when
 * its handle is null, so calling one before priritec_plugin_init or exe_plugin_init quietly does
 * nothing. A few checks create the handles on demand and dispose them again afterwards.
 */
using UnityEngine;
using System.Security.Cryptography;

public class Binding
{
	/// <summary>
	/// Handle to the UnityPlayer Java class, kept so priritec_plugin_reset can tell whether
	/// initialization has already run.
	/// </summary>
	static AndroidJavaClass plugin = null;
	static AndroidJavaObject currentActivity = null;
	static AndroidJavaObject exe_plugin = null;
	
	static string galaxy_sd = string.Empty;

	//課金機能--------------------------------------------

	//課金機能初期化
	static public void priritec_plugin_init()
	{
		plugin = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		// The fetched activity may be null, so every wrapper below tests currentActivity before
		// calling into Java.
		currentActivity = plugin.GetStatic<AndroidJavaObject> ("currentActivity");
		if (currentActivity != null) {
			currentActivity.Call ("priritec_kakin_init");
		}
	}

	//課金ダイアログ処理
	static public int priritec_point_dialog()
	{
		// Stays 0 when no activity is available.
		int dialog_res = 0;
		if (currentActivity != null) {
			dialog_res = currentActivity.Call<int> ("priritec_point_dialog");
		}
		return dialog_res;
	}

	//課金実施直前チェック
	static public void priritec_point_chk()
	{
		if (currentActivity != null) {
			currentActivity.Call ("priritec_point_chk");
		}
	}

	//課金実施
	static public void priritec_point_buy()
	{
		if (currentActivity != null) {
			currentActivity.Call ("priritec_point_buy");
		}
	}

	//累計額取得
	static public int user_priritec_point_add_get()
	{
		int SoukanSouRuikeiKingake = 0;
		if (currentActivity != null) {
			SoukanSouRuikeiKingake = currentActivity.Call<int> ("user_priritec_point_add_get");
		}
		return SoukanSouRuikeiKingake;
	}

	//課金機能終了
	static public void priritec_plugin_end()
	{
		// Disposes both handles and nulls them, which lets priritec_plugin_reset and the on-demand
		// checks initialize again later.
		if (currentActivity != null) {
			currentActivity.Dispose ();
			currentActivity = null;
		}
		if (plugin != null) {
			plugin.Dispose ();
			plugin = null;
		}
	}

	//課金機能初期化に入っていなければ課金機能初期化
	static public void priritec_plugin_reset()
	{
		// This tests plugin rather than currentActivity, so if init ran but got a null activity,
		// reset does not fetch it again.
		if (plugin == null)
		{
			priritec_plugin_init ();
		}
	}

	// 以下、exe_plugin 処理
	static public void exe_plugin_init()
	{
		exe_plugin = new AndroidJavaObject ("com.bradezo.plugin.plugin");
	}

	//galaxyかどうか
	static public bool galaxy_chk()
	{
		bool Model_chk = false;
		if (exe_plugin != null) {
			Model_chk = exe_plugin.Call<bool> ("galaxy_chk");
		}
		return Model_chk;
	}

	static public string get_sdcard_path()
	{
		// Stays null when exe_plugin has not been initialized.
		string sdcard_path = null;
		if (exe_plugin != null) {
			sdcard_path = exe_plugin.Call<string> ("get_sdcard_path");
		}
		return sdcard_path;
	}

	static public bool sdcard_read_chk()
	{
		bool SdCardFileRet = false;
		if (exe_plugin != null) {
			SdCardFileRet = exe_plugin.Call<bool>("sdcard_read_chk");
		}
		return SdCardFileRet;
	}

	static public string get_mem_path()
	{
		string memcard_path = null;
		if (exe_plugin != null) {
			memcard_path = exe_plugin.Call<string>("get_mem_path");
		}
		return memcard_path;
	}

	static public bool isEnglishMode()
	{
		bool Language_chk = false;

		// Creates exe_plugin on demand and disposes it after the call only when it was created here,
		// so an exe_plugin set up by exe_plugin_init stays available after this returns.
		int mk_chk = 0;
		if (exe_plugin == null) {
			exe_plugin_init ();
			mk_chk = 1;
		}

		if (exe_plugin != null) {
			Language_chk = exe_plugin.Call<bool> ("isEnglishMode");
			if (mk_chk != 0) {
				exe_plugin_end ();
			}
		} 
		return Language_chk;
	}

	static public void exe_plugin_end()
	{
		if (exe_plugin != null)
		{
			exe_plugin.Dispose ();
			exe_plugin = null;
		}
	}

	static public void _kakin_module_req(string str) {
		if (currentActivity != null) {
			currentActivity.Call ("kakin_module_req", str);
		}
	}
	static public int _kakin_module_req_wait() {
		// -1 is returned when currentActivity is absent; otherwise the Java method's result passes
		// through unchanged.
		int iRet = -1;

		if( currentActivity != null )
		{
			iRet    = currentActivity.Call< int >("kakin_module_req_wait");
		}

		return iRet;
	}
	static public int _kakin_result() {
		// -1 is returned when currentActivity is absent.
		int iRet = -1;

		if (currentActivity != null) {
			iRet = currentActivity.Call<int> ("kakin_result");
		}

		return iRet;
	}
	static public void _kakin_module_release() {
	}
	
	static public void otoiawase_req( string appId ) {
		
		if (currentActivity != null) {
			currentActivity.Call ("sendMail", appId);
		}
	}

	static public void news_req(int x, int y) {
		if (currentActivity != null) {
			currentActivity.Call ("showNews", x, y);
		}
	}

	static public void news_release() {
		if (currentActivity != null) {
			currentActivity.Call ("hideEverything");
		}
	}
	
	//webpage----------

	//webpage (JNI message call JAVA)
	static public int jump_web_page2( string url, string err_url )
	{
		// -1 is returned when currentActivity is absent; both url and err_url are passed to Java
		// as given.
		int iRet    = -1;

		if( currentActivity != null )
		{
			iRet    = currentActivity.Call< int >("jump_web_page2", url, err_url);
		}

		return iRet;
	}

	//Crack Check
	static public int crack_chk()
	{
		// Defaults to 1 when no activity exists, unlike xplay_chk and xplay_key_chk, which default
		// to 0.
		int ret = 1;

		if (currentActivity != null) {
			ret = currentActivity.Call<int> ("crack_chk");
		}

		return ret;
	}

	static public int xplay_chk()
	{
		int ret = 0;

		int mk_chk = 0;
		// On-demand pattern. If nothing was initialized, mk_chk becomes 1, init creates both
		// handles, the query runs, and priritec_plugin_end disposes both, leaving the fields null
		// as before. An activity that was already set up is left open.
		if (currentActivity == null) {
			priritec_plugin_init ();
			mk_chk = 1;
		}
		if (currentActivity != null) {
			ret = currentActivity.Call<int> ("xplay_chk");

			if (mk_chk != 0) {
				priritec_plugin_end ();
			}
		}

		return ret;
	}

	static public string model_name_get()
	{
		// Returns the literal text "Null", not a null reference, when the activity cannot be
		// obtained.
		string ret = "Null";

		int mk_chk = 0;
		if (currentActivity == null) {
			priritec_plugin_init ();
			mk_chk = 1;
		}
		if (currentActivity != null) {
			ret = currentActivity.Call<string> ("model_name_get");
			if (mk_chk != 0) {
				priritec_plugin_end ();
			}
		}

		return ret;
	}

	static public int xplay_key_chk()
	{
		int ret = 0;

		int mk_chk = 0;
		// Same create, query and dispose sequence as xplay_chk, so calling this does not change
		// whether the purchase handles stay initialized.
		if (currentActivity == null) {
			priritec_plugin_init ();
			mk_chk = 1;
		}

		if (currentActivity != null) {
			ret = currentActivity.Call<int> ("xplay_key_chk");
			if (mk_chk != 0) {
				priritec_plugin_end ();
			}
		}

		return ret;
	}
}
